using UnityEngine;

/// <summary>
/// Shares the title or the result on Twitter, LINE, Facebook and Google+.
/// </summary>
public class UISNS : UIController
{
	private bool m_ResultMode;

	public bool ResultMode
	{
		set { m_ResultMode = value; }
	}

	/// <summary>
	/// The Line button appears only when that package is reported installed, as on the title.
	/// </summary>
	public override void Open()
	{
		base.Open();
		NGUITools.SetActive(transform.FindChild("Line").gameObject, Native.checkInstallPackage("jp.naver.line.android"));
	}

	/// <summary>
	/// Has the game controller write the text of that service, in its result form in result mode.
	/// </summary>
	private void CreateMessage(string service)
	{
		App.GameControl.SendMessage(m_ResultMode ? "OnRequestCreateResult" + service : "OnRequestCreate" + service);
	}

	private void OnPushTwitter()
	{
		CreateMessage("TwitterMessage");
		App.UI.PostTwitter(App.GameControl.TwitterMessage);
	}

	private void OnPushLine()
	{
		CreateMessage("LineMessage");
		App.UI.PostLine(App.GameControl.LineMessage);
	}

	/// <summary>
	/// The title's Line button: the title text, whatever was opened before.
	/// </summary>
	private void OnPushTitleLine()
	{
		m_ResultMode = false;
		OnPushLine();
	}

	/// <summary>
	/// The online result's Line button: the result text, whatever was opened before.
	/// </summary>
	private void OnPushResultLine()
	{
		m_ResultMode = true;
		OnPushLine();
	}

	private void OnPushFacebook()
	{
		CreateMessage("FacebookInfo");
		Facebook.Post();
	}

	private void OnPushGooglePlus()
	{
		if (!Native.isConnectedGooglePlus())
		{
			Native.signInGooglePlus();
		}
		App.UI.GooglePlus.ResultMode = m_ResultMode;
		App.UI.GooglePlus.Open();
	}

	private void OnPushClose()
	{
		Close();
	}
}

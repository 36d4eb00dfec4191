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

/*
 * Shows a single result screen. Awake connects its three buttons to the handlers; Retry and Title
 * come from UIRetryMenuBase.
 */
using UnityEngine;

/// <summary>
/// The single-player result: score, honor and the high-score mark, with Retry, Title and SNS. It is removed when left.
/// </summary>
public class UIResultClear : UIRetryMenuBase
{
	[SerializeField] private UILabel m_Score;
	[SerializeField] private UILabel m_Rank;
	[SerializeField] private GameObject m_HighScore;

	/// <summary>
	/// Each entry is a child path under this object and the name of the method its button message
	/// calls.
	/// </summary>
	private ButtonCallbackInfo[] m_ButtonInfo = new ButtonCallbackInfo[]
	{
		new ButtonCallbackInfo("Button Retry", "OnPushRetry"),
		new ButtonCallbackInfo("Button Title", "OnPushReturnTitle"),
		new ButtonCallbackInfo("Button SNS", "OnPushSNS"),
	};

	private void Awake()
	{
		for (int i = 0; i < m_ButtonInfo.Length; ++i)
		{
			AttachEventToButtonMessage(ref m_ButtonInfo[i]);
		}
	}

	public void SetScoreAndRank(string score, int rank, bool isHighScore)
	{
		// Shows the numeric rank as its decimal text.
		SetScoreAndRank(score, rank.ToString(), isHighScore);
	}

	public void SetScoreAndRank(string score, string rank, bool isHighScore)
	{
		m_Score.text = score;
		m_Rank.text = rank;
		m_HighScore.SetActive(isHighScore);
	}

	private void OnPushSNS()
	{
		App.UI.SNSMenu.ResultMode = true;
		App.UI.SNSMenu.Open();
	}

	/// <summary>
	/// Destroys the object instead of running the base Close, so the Retry and Title sequences,
	/// which both call Close, remove this screen.
	/// </summary>
	public override void Close()
	{
		Destroy(gameObject);
	}
}

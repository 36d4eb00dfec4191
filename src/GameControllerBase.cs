using UnityEngine;

/// <summary>
/// The game controller's framework part: the build's market, the scene settings, the share texts and the hooks
/// that the game controller fills.
/// </summary>
public abstract class GameControllerBase : MonoBehaviour
{
	public enum MARKET
	{
		APP_STORE,
		AMAZON,
		AU_ONE,
		T_STORE,
		GOOGLE_PLAY,
	}

	/// <summary>
	/// The market this build is made for.
	/// </summary>
	private const MARKET BUILD_MARKET = MARKET.GOOGLE_PLAY;

	[SerializeField] private bool m_LandscapeMode;
	[SerializeField] private bool m_AddisUp;
	[SerializeField] private string m_MenuBGM_Key = "TITLE";
	[SerializeField] private bool m_UseStageSelect;
	[SerializeField] private int m_HowToPanelNum = 3;

	protected string m_TwitterMessage;
	protected string m_LineMessage;
	protected string m_GooglePlusMessage;

	public static GameControllerBase BaseInstance { get; set; }

	public bool LandscapeMode { get { return m_LandscapeMode; } }
	public bool AddisUp { get { return m_AddisUp; } }
	public string MenuBGM_Key { get { return m_MenuBGM_Key; } }
	public bool UseStageSelect { get { return m_UseStageSelect; } }
	public int HowToPanelNum { get { return m_HowToPanelNum; } }

	public string TwitterMessage { get { return m_TwitterMessage; } }
	public string LineMessage { get { return m_LineMessage; } }
	public string GooglePlusMessage { get { return m_GooglePlusMessage; } }
	public string RankingHighScore { get; set; }

	/// <summary>
	/// The value posted to the ranking.
	/// </summary>
	public int RankingSendData { get { return OnRequestEncordRankingSendData(); } }

	/// <summary>
	/// The player's own line of the ranking.
	/// </summary>
	public string MyHighScore
	{
		get
		{
			OnRequestCreateMyHighScore();
			return RankingHighScore;
		}
	}

	public static MARKET GetMarketKind()
	{
		return BUILD_MARKET;
	}

	/// <summary>
	/// The market= query value of the ad and web pages.
	/// </summary>
	public static string MarketName()
	{
		return BUILD_MARKET.ToString().ToLower();
	}

	/// <summary>
	/// A received ranking value as it is shown.
	/// </summary>
	public string RankingText(int data)
	{
		return OnRequestDecordRankingRecieveData(data);
	}

	protected abstract void OnCompleteGameStartFadeOut();
	protected abstract void OnCompleteGameStartFadeIn();
	protected abstract void OnRequestRetryFadeStart();
	protected abstract void OnCompleteRetryFadeOut();
	protected abstract void OnCompleteRetryFadeIn();
	protected abstract void OnRequestTitleFadeStart();
	protected abstract void OnCompleteTitleFadeOut();
	protected abstract void OnRequestClosePauseMenu();
	protected abstract int OnRequestEncordRankingSendData();
	protected abstract string OnRequestDecordRankingRecieveData(int data);
	protected abstract void OnRequestCreateTwitterMessage();
	protected abstract void OnRequestCreateResultTwitterMessage();
	protected abstract void OnRequestCreateLineMessage();
	protected abstract void OnRequestCreateResultLineMessage();
	protected abstract void OnRequestCreateFacebookInfo();
	protected abstract void OnRequestCreateResultFacebookInfo();
	protected abstract void OnRequestCreateGooglePlusMessage();
	protected abstract void OnRequestCreateResultGooglePlusMessage();
	protected abstract void OnRequestCreateMyHighScore();
}

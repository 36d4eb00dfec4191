using System;
using UnityEngine;

/// <summary>
/// The application: its UI, sound, game controller and state machine.
/// </summary>
public class ApplicationManager : Singleton<ApplicationManager>
{
	public enum STATE
	{
		MENU,
		FORTUNETELLING,
		GAME,
		MAPMENU,
		MATCHING,
		MODESELECT,
		MULTIRESULT,
		MULTISTART,
		RANKING,
	}

	[SerializeField] private UIManager m_UI;

	private SoundManager m_Sound;
	private AppStateMachine m_State;

	public UIManager UI { get { return m_UI; } }
	public SoundManager Sound { get { return m_Sound; } }
	public AppStateMachine State { get { return m_State; } }
	public GameControllerBase GameControl { get { return GameControllerBase.BaseInstance; } }

	protected override void Init()
	{
		m_Sound = new SoundManager();
		m_State = new AppStateMachine(gameObject);
	}

	/// <summary>
	/// badge_0 before any game, then badge_1 to badge_4 by the share of wins: under 30, 50, 70 percent, and above.
	/// </summary>
	public string GetBadge(int win, int lose)
	{
		if (win + lose <= 0)
		{
			return "badge_0";
		}
		float rate = (float)win / (win + lose);
		return rate < 0.3f ? "badge_1" : rate < 0.5f ? "badge_2" : rate < 0.7f ? "badge_3" : "badge_4";
	}

	/// <summary>
	/// A new web view showing the page; it sends its messages to the callback.
	/// </summary>
	public WebViewObject CreateWebView(string url, Action<string> callback, bool transparent)
	{
		WebViewObject webView = new GameObject("WebViewObject").AddComponent<WebViewObject>();
		webView.Init(callback, transparent);
		webView.LoadURL(url);
		webView.SetVisibility(true);
		return webView;
	}
}

/*
 * Runs the in-app fortune-telling screen. On enter, it creates a web view of the fortune page,
 * except on the Amazon market, and opens the fortune UI. On exit, it destroys that web view's game
 * object and closes the UI. Web view messages containing "http" open externally.
 */
using UnityEngine;

/// <summary>
/// アプリ内占い中状態
/// </summary>
public class AppStateFortuneTelling : State<ApplicationManager>
{
    // WebView
    private WebViewObject m_WebView;

    /// <summary>
    /// State enter
    /// </summary>
    public override void OnEnter()
	{
        // The window query parameter tells the page the orientation.
        string window = "portrait";
        if (App.GameControl.LandscapeMode)
        {
            window = "landscape";
        }

        if (GameControllerBase.GetMarketKind() == GameControllerBase.MARKET.AMAZON)
        {
            // Leaving the field null makes OnExit skip the destroy step.
            m_WebView = null;
        }
        else
        {
            // WebView 生成
            m_WebView = App.CreateWebView(Property.ApiUrl + "ads/fortune" + "?app=" + Property.BundleIdentifier + "&window="+window + "&market="+ GameControllerBase.MarketName(), OnEvent, true);

            if (m_WebView != null)
            {
                // 余白を設定
                int margin_top = (int)(Screen.height * 0.10f);
                int margin_left = (int)(Screen.width * 0.10f);
                int margin_right = (int)(Screen.width * 0.10f);
                // The bottom margin is twice the top margin: at a height of 1920, the top is 192
                // pixels and the bottom is 384.
                int margin_buttom = (int)(Screen.height * 0.20f);

                m_WebView.SetMargins(margin_left, margin_top, margin_right, margin_buttom);
            }
        }
        // UI表示
        App.UI.FortuneTelling.Open();
    }

	/// <summary>
	/// State exit
	/// </summary>
	public override void OnExit()
	{
		// WebViewがnullでなければ消す
        if (m_WebView != null)
        {
            Object.Destroy(m_WebView.gameObject);
        }

        // UI非表示
        App.UI.FortuneTelling.Close();
    }


    // WebView から受け渡されたメッセージ取得コールバック
    void OnEvent(string message)
    {
        // URL なら開く
        if (message.Contains("http")) {
            // The message is opened even if "http" appears anywhere inside it, not only at the
            // start.
            Application.OpenURL(message);
        }
    }

    // プロパティ
    public WebViewObject WebView
    {
        get { return m_WebView; }
        // OnExit destroys whatever web view is held here at exit.
        set { m_WebView = value; }
    }
}

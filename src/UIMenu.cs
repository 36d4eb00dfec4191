/*
 * Main menu screen. Opening it sets up the header web view, the achievement sprite for the current
 * store, and which share and recommendation entries are visible; closing it destroys the web view.
 * Buttons lead to mode select, how-to, ranking, sound, share, recommended apps and achievements,
 * and several first check the network or a registered user name. Update quits the app on the back
 * key unless an overlay is open, and m_OneLock skips one frame after an overlay closes.
 * Non-release builds add buttons that raise the saved multiplayer win and loss counts.
 */
using UnityEngine;

public class UIMenu : UIController
{
    // ゲームサービスボタン
    [SerializeField]
    private UIButton achievementButton;
	[SerializeField]
	private GameObject playGamesSprite;
	[SerializeField]
	private GameObject gameCenterSprite;

    [SerializeField]
    private GameObject titleLogo;

    private void Start()
    {
        // Ping-pongs the logo between its own scale and 5% larger over 1.8 seconds.
        TweenScale ts = TweenScale.Begin(titleLogo, 1.8f, titleLogo.transform.localScale * 1.05f);
        ts.style = UITweener.Style.PingPong;
    }
    private WebViewObject m_WebView;
    /// <summary>
    /// Set when the how-to or recommendation overlay closes; Update clears it and ignores input for
    /// that one frame.
    /// </summary>
    private bool m_OneLock;

    private void Update()
    {
        if (m_OneLock)
        {
            m_OneLock = false;
            // 戻るボタンを受け付けないためのワンロック
            return;
        }

        // While either overlay is open, the back key does not quit.
        if (App.UI.RecommendApp.gameObject.activeInHierarchy)
        {
            return;
        }

        if (App.UI.HowTo.gameObject.activeInHierarchy)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Native.applicationQuit();
        }
    }
    private void OnGUI() {
        if (Property.release) return;

        if (GUI.Button(new Rect(100, 100, 100, 50), "Win++")) {
            CustomSaveData.save_field.multiWin++;
        }
        if (GUI.Button(new Rect(100, 200, 100, 50), "Lose++")) {
            CustomSaveData.save_field.multiLose++;
        }
    }
    public override void Open()
    {
        m_OneLock = false;

        base.Open();

        // Market type 1 gets no header web view, and further down it also loses the recommendation
        // and share entries.
        if (Native.GetMarketType() != 1)
        {
            CreateHeaderWebView();
        }

        var isAppStore = GameControllerBase.GetMarketKind() == GameControllerBase.MARKET.APP_STORE;

		playGamesSprite.SetActive(!isAppStore);
		gameCenterSprite.SetActive(isAppStore);
		// The achievement button tweens whichever sprite is visible: Game Center on the App Store,
		// Play Games everywhere else.
		achievementButton.tweenTarget = isAppStore ? gameCenterSprite : playGamesSprite;

        Transform line = transform.FindChild("Line");
        if (line != null)
        {
            // This entry appears only when a specific app package is installed on the device.
            NGUITools.SetActive(line.gameObject, Native.checkInstallPackage("jp.naver.line.android"));
        }
        if (Native.GetMarketType() == 1)
        {
            Transform recommendapp = transform.FindChild("RecommendApplication");
            if (recommendapp != null)
            {
                NGUITools.SetActive(recommendapp.gameObject, false);
            }
        }
        if (Native.GetMarketType() == 1)
        {
            Transform sns = transform.FindChild("SNS");
            if (sns != null)
            {
                NGUITools.SetActive(sns.gameObject, false);
            }
        }
    }

    public void CreateHeaderWebView()
    {
        // T_STORE never gets a header, and no header is created without a network connection.
        if (GameControllerBase.GetMarketKind() == GameControllerBase.MARKET.T_STORE)
        {
            return;
        }

        if (Native.IsConnectedNetwork())
        {
            string window = "portrait";
            if (App.GameControl.LandscapeMode)
            {
                window = "landscape";
            }
            // The request carries the app id, the orientation and the market name; page messages
            // are delivered to OnEvent.
            m_WebView = App.CreateWebView(
                Property.ApiUrl + "ads/create?app=" + Property.BundleIdentifier + "&window=" + window + "&market=" + GameControllerBase.MarketName(), OnEvent, true);
            if (m_WebView != null)
            {
                float ratio = 0.1f;
                if (App.GameControl.LandscapeMode)
                {
                    ratio = 0.15f;
                }

                // The view is a strip of height pixels: 10% of the screen in portrait or 15% in
                // landscape, so 192 or 288 px on a 1920 px screen. One vertical margin is set to
                // Screen.height - height, and AddisUp picks which margin.
                int height = (int)(Screen.height * ratio);
                if (App.GameControl.AddisUp)
                {
                    m_WebView.SetMargins(0, Screen.height - height, 0, 0);
                }
                else
                {
                    m_WebView.SetMargins(0, 0, 0, Screen.height - height);
                }
            }
        }
    }

    public void DestroyWebView()
    {
        if (m_WebView != null)
        {
            Destroy(m_WebView.gameObject);
        }
    }

    void OnEvent(string message)
    {
        // Any message containing http is opened externally as a URL.
        if (message.Contains("http"))
        {
            Application.OpenURL(message);
        }
    }

    public override void Close()
    {
        // The header lives only while the menu is open; Open creates it again.
        DestroyWebView();

        base.Close();
    }

    private void OnPushGameStart()
    {
        OnButtonPush(() => {
            App.UI.FadeOut(() => {
                App.State.Change(ApplicationManager.STATE.MODESELECT);
            });
        });
    }

    private void OnPushHowTo()
    {
        OnButtonPush(() => {
            App.UI.HowTo.Open();
            App.UI.HowTo.SetCloseButtonCallbackTarget(this.gameObject);
        });
    }

    private void OnPushRanking()
    {
        // Without a registered user name, ranking is reached only through the registration
        // dialog's OK action, and cancel gets no action.
        if (string.IsNullOrEmpty(SaveData.SystemSaveData.UserName))
        {
            // 未登録なので、表示する前にユーザ名の登録を促す
            App.UI.RegisterRanking.SetActionPushOKButton(() => {
                App.UI.FadeOut(() => {
                    ButtonLock = false;
                    App.State.Change(ApplicationManager.STATE.RANKING);
                });
            });
            App.UI.RegisterRanking.SetActionPushCancelButton(null);
            App.UI.RegisterRanking.Open();
            return;
        }

        OnButtonPush(() => {
            App.UI.FadeOut(() => {
                App.State.Change(ApplicationManager.STATE.RANKING);
            });
        });
    }

    private void OnPushSound()
    {
        App.UI.SoundSetting.Open();
    }

    private void OnPushSNS()
    {
        App.UI.SNSMenu.ResultMode = false;
        App.UI.SNSMenu.Open();
    }

    private void OnPushCloseHowTo()
    {
        App.UI.HowTo.Close();
        ButtonLock = false;
        // Makes Update skip the next frame's back key, so the press that closed the overlay does
        // not also quit.
        m_OneLock = true;
    }

    private void OnPushRecommend()
    {
        if (Native.IsConnectedNetwork() == false)
        {
            Native.ShowMessage(
                  App.UI.GetCommonMessage(Message.Common_msg.RANKING_NETWORK_ERROR_TITLE)
                , App.UI.GetCommonMessage(Message.Common_msg.RANKING_NETWORK_ERROR_MESSAGE)
                , App.UI.GetCommonMessage(Message.Common_msg.RANKING_USER_NAME_ERROR_BUTTONCAPTION)
            );
            return;
        }

        OnButtonPush(() => {
            // AU_ONE and T_STORE open external pages; every other market shows the in-app
            // recommendation list.
            if (GameControllerBase.GetMarketKind() == GameControllerBase.MARKET.AU_ONE)
            {
                Application.OpenURL("http://ac.ebis.ne.jp/tr_set.php?argument=YOUR_EBIS_ARGUMENT&ai=YOUR_EBIS_AI");
            }
            else if (GameControllerBase.GetMarketKind() == GameControllerBase.MARKET.T_STORE)
            {
                Application.OpenURL("http://m.publisher.example/");
            }
            else
            {
                // The header web view is removed while the list is open and rebuilt in
                // OnCloseWevbiew.
                DestroyWebView();
                App.UI.RecommendApp.Open();
                // The close handler is passed by name, so OnCloseWevbiew must keep this exact
                // name.
                App.UI.RecommendApp.SetCloseButtonEvent(this.gameObject, "OnCloseWevbiew");
            }
        });
    }

    private void OnCloseWevbiew()
    {
        App.UI.RecommendApp.Close();
        CreateHeaderWebView();
        ButtonLock = false;
        m_OneLock = true;
    }

    private void OnPushAchievement()
    {
        if (Native.IsConnectedNetwork() == false)
        {
            Native.ShowMessage(
                  App.UI.GetCommonMessage(Message.Common_msg.RANKING_NETWORK_ERROR_TITLE)
                , App.UI.GetCommonMessage(Message.Common_msg.RANKING_NETWORK_ERROR_MESSAGE)
                , App.UI.GetCommonMessage(Message.Common_msg.RANKING_USER_NAME_ERROR_BUTTONCAPTION)
            );
            return;
        }

        // While the saved login flag is 0, achievements open after a 2 second delay; otherwise
        // they open at once.
        if (PlayerPrefs.GetInt(Property.SaveVersion() + "GP_LOGINED", 0) == 0)
        {
            // アチーブメントの表示時間調整
			StartCoroutine(ShowAchievements(2f));
        }
        else
        {
			StartCoroutine(ShowAchievements());
        }
    }

	public System.Collections.IEnumerator ShowAchievements(float iDelay = 0f)
	{
		yield return new WaitForSeconds(iDelay);

		// Nothing is shown if the service instance is absent.
		if (GooglePlayGameService.GetInstance() != null)
			GooglePlayGameService.GetInstance().ShowAchievements();
	}
}

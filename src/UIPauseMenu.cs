/*
 * Pause menu with two button layouts, one for stage-select mode and one without it. Awake binds
 * eleven button paths to handlers and finds both layout panels. Open hides whichever layout does
 * not match the current mode. Handlers that open another screen (recommended apps, privacy policy,
 * how-to) make this object that screen's close target, and the matching close handler closes it
 * and clears ButtonLock. The recommended-app and privacy buttons first check connectivity and show
 * an error dialog when offline.
 */
using UnityEngine;

/// <summary>
/// ポーズメニュー
/// </summary>
public class UIPauseMenu : UIRetryMenuBase
{

	/// <summary>
	/// メインパネルのGameObjeczt
	/// </summary>
	private GameObject m_PanelButton;
	/// <summary>
	/// The stage-select layout has a stage-select button where the other layout has the privacy
	/// button.
	/// </summary>
	private GameObject m_PanelButtonStageSelect;

	
	/// <summary>
	/// ボタンとハンドラのマッピングデータ
	/// </summary>
	private ButtonCallbackInfo[] m_ButtonInfo = new ButtonCallbackInfo[]
	{
		new ButtonCallbackInfo("Panel Button/Button Title", "OnPushReturnTitle"),
		new ButtonCallbackInfo("Panel Button/Button Retry", "OnPushRetry"),
		new ButtonCallbackInfo("Panel Button/HowTo", "OnPushHowTo"),
		new ButtonCallbackInfo("Panel Button/RecommendApplication", "OnPushRecommendApplication"),
		new ButtonCallbackInfo("Panel Button/Pricy", "OnPushPrivacyPlicy"),
		
		new ButtonCallbackInfo("Panel Button StageSelect/Button Title", "OnPushReturnTitle"),
		new ButtonCallbackInfo("Panel Button StageSelect/Button Retry", "OnPushRetry"),
		new ButtonCallbackInfo("Panel Button StageSelect/Button StageSelect", "OnPushStageSelect"),
		new ButtonCallbackInfo("Panel Button StageSelect/HowTo", "OnPushHowTo"),
		new ButtonCallbackInfo("Panel Button StageSelect/RecommendApplication", "OnPushRecommendApplication"),
		new ButtonCallbackInfo("Panel Front/Button Close", "OnPushClose"),
	};

	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		// ボタンハンドラ定義
		int cnt = m_ButtonInfo.GetLength(0);
		for (int i = 0; i < cnt; ++i)
		{
			this.AttachEventToButtonMessage(ref m_ButtonInfo[i]);
		}
		
		// Buttonパネルを探してくる
		m_PanelButton = this.transform.FindChild("Panel Button").gameObject;
		// The FindChild results are dereferenced directly, so both panels must exist under this
		// object.
		m_PanelButtonStageSelect = this.transform.FindChild("Panel Button StageSelect").gameObject;
	}

	/// <summary>
	/// オープン
	/// </summary>
	public override void Open()
	{
		base.Open();

		// ステージ選択モード時はステージ選択のパネルを表示する
		if(App.GameControl.UseStageSelect)
		{
			// Only the layout that does not match is deactivated. The matching one keeps whatever
			// active state it already has.
			NGUITools.SetActive(m_PanelButton, false);
		}else{
			NGUITools.SetActive(m_PanelButtonStageSelect, false);
		}
			 
	}
	/// <summary>
	/// おすすめ情報ボタン押下ハンドラ
	/// </summary>
	private void OnPushRecommendApplication()
	{
		// When offline, this shows a title, message and button-caption dialog and returns before
		// OnButtonPush is reached.
		if(!Native.IsConnectedNetwork()){
			Native.ShowMessage(App.UI.GetCommonMessage(Message.Common_msg.RANKING_NETWORK_ERROR_TITLE),App.UI.GetCommonMessage(Message.Common_msg.RANKING_NETWORK_ERROR_MESSAGE),App.UI.GetCommonMessage(Message.Common_msg.RANKING_USER_NAME_ERROR_BUTTONCAPTION) );
			return;
		}

		// Two market kinds open a fixed external link in the browser. Every other market opens the
		// in-app recommendation view.
		if(GameControllerBase.GetMarketKind() == GameControllerBase.MARKET.AU_ONE){
			Application.OpenURL( "http://ac.ebis.ne.jp/tr_set.php?argument=YOUR_EBIS_ARGUMENT&ai=YOUR_EBIS_AD_ID" );
		}
		else if(GameControllerBase.GetMarketKind() == GameControllerBase.MARKET.T_STORE){
			Application.OpenURL( "http://m.store-partner.example/" );
		} else {
			// 他のマーケットは、WEBVIEW
			this.OnButtonPush( delegate
			{
				App.UI.RecommendApp.Open();
				// The view's close button sends "OnCloseWevbiew" to this object, which closes the
				// view and clears ButtonLock.
				App.UI.RecommendApp.SetCloseButtonEvent(gameObject, "OnCloseWevbiew");
			});
		}
	}
	/// <summary>
	/// WebView取得メッセージ
	/// </summary>
	private void OnEvent(string message)
	{
		// Any message that contains "http" is opened as an external link.
		if(message.Contains("http")){
			Application.OpenURL(message);
		}
	}
	/// <summary>
	/// WEBVIEWクローズ処理
	/// </summary>
	private void OnCloseWevbiew()
	{
		App.UI.RecommendApp.Close();
		ButtonLock= false;
	}


	/// <summary>
	/// プライバシーポリシー
	/// </summary>
	private void OnPushPrivacyPlicy()
	{
		if(!Native.IsConnectedNetwork()){
			Native.ShowMessage(App.UI.GetCommonMessage(Message.Common_msg.RANKING_NETWORK_ERROR_TITLE),App.UI.GetCommonMessage(Message.Common_msg.RANKING_NETWORK_ERROR_MESSAGE),App.UI.GetCommonMessage(Message.Common_msg.RANKING_USER_NAME_ERROR_BUTTONCAPTION) );
			return;
		}

		this.OnButtonPush( delegate
		{
			App.UI.PrivacyPolicy.Open();
			// Same close pattern as above, routed to OnCloseWevbiewPrivacyPlicy.
			App.UI.PrivacyPolicy.SetCloseButtonEvent(gameObject, "OnCloseWevbiewPrivacyPlicy");
		});
	}
	/// <summary>
	/// WEBVIEWクローズ処理
	/// </summary>
	private void OnCloseWevbiewPrivacyPlicy()
	{
		App.UI.PrivacyPolicy.Close();
		ButtonLock= false;
	}

	
	/// <summary>
	/// 遊び方ハンドラ
	/// </summary>
	private void OnPushHowTo()
	{
		this.OnButtonPush( delegate
		{
			App.UI.HowTo.Open();
			// Makes this object the target of the how-to screen's close button.
			App.UI.HowTo.SetCloseButtonCallbackTarget(gameObject);
		});
	}
	
	/// <summary>
	/// 遊び方からの戻るハンドラ
	/// </summary>
	private void OnPushCloseHowTo()
	{
		// Closes the how-to screen and clears ButtonLock, like the other close handlers.
		App.UI.HowTo.Close();
		ButtonLock= false;
	}

	private void OnPushClose()
	{
		this.OnButtonPush( delegate
			{
				// Closes the menu first, then notifies the game controller, then clears
				// ButtonLock.
				Close();
				App.GameControl.SendMessage("OnRequestClosePauseMenu");
				ButtonLock= false;
			});
	}

		
}

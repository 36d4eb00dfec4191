/*
 * Acts as the scene's central UI hub. Its Start coroutine first asks a server whether to show an
 * interstitial and, outside release builds, places a test ad. It then loads the localized message
 * tables and caches every panel controller found under fixed child paths. Once the interstitial
 * check is done, it switches the app to the menu or fortune-telling state. Other code reaches
 * panels through the read-only properties and drives shared overlays: the full-screen fade object
 * and the stamp sprites shown or hidden one by one. getInterstitial writes the static interstitial
 * fields and Start reads them, so Start's wait ends only after InterstitialStateComp is set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIManager : MonoBehaviour {

	/// <summary>
	/// Values a server status maps to in getInterstitial: in Start, ALWAYS forces the
	/// fortune-telling check to pass, DAY passes only on a new calendar day, and DISABLE never
	/// opens it.
	/// </summary>
	public enum INTERSTITIAL_STATE {
		DISABLE = 0,
		ALWAYS,			// 毎回表示
		DAY,			// 1日1回
		NUM,
	};

	private MessageData	m_CommonMessageData;
	private MessageData	m_GameMessageData;
	/// <summary>
	/// Stamp sprites under m_NikuUI, in the order GetComponentsInChildren returns them; the index
	/// fixes each stamp's depth and the order it appears and disappears.
	/// </summary>
	private UISprite[] m_StampObject;

	// Common GameObject
	[SerializeField] private GameObject m_FadeUI;
	[SerializeField] private GameObject m_NikuUI;
	/// <summary>
	/// Created in Start only outside release builds and left null otherwise, which EnableAds checks
	/// for.
	/// </summary>
	private GameObject m_TestAdd;

	// 各シーン個別のUIオブジェクト
	private UIMenu					m_MenuUI;
	private UIController			m_GameUI;
	private UIRanking				m_RankingUI;
	private UIHowTo					m_HowToUI;
	private UIPauseMenu				m_PauseMenu;
	private UIGameOver				m_GameOver;
	private UIRegisterRanking		m_RegisterRanking;
	private UIFortuneTelling		m_FortuneTelling;
	private UIRecommendApp			m_RecommendApp;
	private UIGooglePlus			m_GooglePlus;
	private UISNS					m_SNSMenu;
	private UIPrivacyPolicy			m_PrivacyPolicy;
	private UIModeSelect			m_ModeSelectUI;
	private UIMatching				m_MatchingUI;
	private UIMapMenu				m_MapMenuUI;
	private UIMultiStart			m_MultiStartUI;
	private UIMultiResult			m_MultiResultUI;
	private UIAvatarSelect			m_AvatarSelectUI;
	private UISound					m_Sound;
	private UIDialog				m_Dialog;

	//PanelResultClearの追加
	[SerializeField] private GameObject	m_ResultClearUI_Prefab_Portrait;
	[SerializeField] private GameObject	m_ResultClearUI_Prefab_Landscape;
	[SerializeField] private GameObject	m_ResultMapUI_Prefab_Portrait;

	[SerializeField] private GameObject	m_UICamera;
	/// <summary>
	/// InterstitialState holds the mapped enum, InterstitialStateName the raw status text, and
	/// InterstitialStateComp turns true once getInterstitial finishes by any path.
	/// </summary>
	public static INTERSTITIAL_STATE InterstitialState;
	public static bool InterstitialStateComp;
	public static String InterstitialStateName = "DISABLE";
	private JSONObject m_SendResponse;

	// Use this for initialization
	IEnumerator Start()
	{
		string display_mode = "portrait";
		if (App.GameControl.LandscapeMode) {
			display_mode = "landscape";
		}
		// Started first so the request runs while the rest of Start sets up panels; the query
		// carries the bundle identifier, orientation and market name.
		StartCoroutine(getInterstitial(Property.ApiUrl + "ads/intchk?app=" + Property.BundleIdentifier + "&window=" + display_mode + "&market=" + GameControllerBase.MarketName()));


		// Many panels exist once per orientation: "Anchor Center/Panel Title" becomes "Anchor
		// Center/Panel Title Landscape" in landscape mode, while paths without the suffix are
		// shared by both.
		string panel_suffix = " Portrait";
		if (App.GameControl.LandscapeMode) {
			panel_suffix = " Landscape";
		}

		// テスト広告
		if (!Property.release) {
			// When AddisUp is false the test ad goes under the bottom anchor at y = 40, otherwise
			// under the top anchor at y = -40.
			if (!App.GameControl.AddisUp) {
				Transform anchor_bottom = this.transform.FindChild("Anchor Bottom");
				if (anchor_bottom != null) {
					m_TestAdd = NGUITools.AddChild(anchor_bottom.gameObject, (GameObject)Resources.Load("Prefabs/UI/TestAdd"));
					m_TestAdd.transform.localPosition = new Vector3(0.0f,  40.0f, 0.0f);
				}
			}
			else{
				Transform anchor_top = this.transform.FindChild("Anchor Top");
				if (anchor_top != null) {
					m_TestAdd = NGUITools.AddChild(anchor_top.gameObject, (GameObject)Resources.Load("Prefabs/UI/TestAdd"));
					m_TestAdd.transform.localPosition = new Vector3(0.0f,  -40.0f, 0.0f);
				}
			}
		}

		// メッセージデータ読み込み
		m_CommonMessageData = LoadMessageData("Message/Common");
		m_GameMessageData   = LoadMessageData("Message/Game");

		// 各シーンのコントローラを抽出しておく
		// Menu関連
		m_MenuUI					= GetUIController<UIMenu>(               "Anchor Center/Panel Title" + panel_suffix);
		m_GameUI					= GetUIController<UIController>(         "Anchor Center/Panel Game" + panel_suffix);
		m_RankingUI					= GetUIController<UIRanking>(            "Anchor Center/Panel Ranking" + panel_suffix);
		m_HowToUI					= GetUIController<UIHowTo>(              "Anchor Center/Panel HowTo");
		m_PauseMenu					= GetUIController<UIPauseMenu>(          "Anchor Center/Panel Pause Menu" + panel_suffix);
		m_GameOver					= GetUIController<UIGameOver>(           "Anchor Center/Panel GameOver");
		m_RegisterRanking			= GetUIController<UIRegisterRanking>(    "Anchor Center/Panel Register Ranking" + panel_suffix);
		m_FortuneTelling			= GetUIController<UIFortuneTelling>(     "Anchor Center/Panel FortuneTelling");
		m_RecommendApp				= GetUIController<UIRecommendApp>(       "Anchor Center/Panel RecommendApp");
		m_GooglePlus				= GetUIController<UIGooglePlus>(         "Anchor Center/Panel GooglePlus");
		m_SNSMenu					= GetUIController<UISNS>(				 "Anchor Center/Panel SNS");
		m_PrivacyPolicy				= GetUIController<UIPrivacyPolicy>(	     "Anchor Center/Panel PrivacyPolicy");
		m_ModeSelectUI				= GetUIController<UIModeSelect>(		 "Anchor Center/Panel Mode Select" + panel_suffix );
		m_MatchingUI				= GetUIController<UIMatching>(			 "Anchor Center/Panel Matching" + panel_suffix );
		m_MapMenuUI					= GetUIController<UIMapMenu>(			 "Anchor Center/Panel Map Menu" + panel_suffix );
		m_MultiStartUI				= GetUIController<UIMultiStart>(		 "Anchor Center/Panel Multi Start" + panel_suffix );
		m_MultiResultUI				= GetUIController<UIMultiResult>(		 "Anchor Center/Panel Multi Result" + panel_suffix );
		m_AvatarSelectUI			= GetUIController<UIAvatarSelect>(		 "Anchor Center/Panel Avatar Select" + panel_suffix );
		m_Sound						= GetUIController<UISound>(              "Anchor Center/Panel Sound");
		m_Dialog					= GetUIController<UIDialog>(             "Anchor Center/Panel Dialog");

		// Must run before NikuClear and any NikuShow or NikuHide call; GetComponentsInChildren
		// without arguments skips inactive children, so only stamps active at this moment are
		// collected.
		m_StampObject = m_NikuUI.GetComponentsInChildren<UISprite>();
		NikuClear();

		// インターステシャルの状態がチェックし終わり、表示判断が出来るまで待たせる
		while(!InterstitialStateComp){
			yield return null;
		}

		// Fortune telling opens only when online, the date check passes, the state is not DISABLE
		// and the market is not UC_Market. Because || short-circuits, CheckOpenFortuneTelling
		// runs, and saves the date, only when online, even if the state is DISABLE.
		if(!Native.IsConnectedNetwork() || !CheckOpenFortuneTelling (InterstitialState == INTERSTITIAL_STATE.ALWAYS) || InterstitialState == INTERSTITIAL_STATE.DISABLE || Native.GetMarketType() == MarketType.UC_Market) {
				App.State.Change(ApplicationManager.STATE.MENU);
		}else{
				App.State.Change(ApplicationManager.STATE.FORTUNETELLING);
		}
	}// Start

	/// <summary>
	/// true clears only depth, so what other cameras drew stays visible behind the UI; false clears
	/// to the background color.
	/// </summary>
	public void SetUICameraFortuneEnd(bool iState){
		if(iState == true){
			UICamera.camera.clearFlags = CameraClearFlags.Depth;
		}else{
			UICamera.camera.clearFlags = CameraClearFlags.Color;
		}
	}

	/// <summary>
	/// Returns true when force is set or the year, month or day differs from the stored date:
	/// stored 23:59 on one day, now 00:01 the next, gives true. Both branches store now and save,
	/// so a second unforced call that day returns false.
	/// </summary>
	private bool CheckOpenFortuneTelling(bool force)
	{
		DateTime now = System.DateTime.Now;
		if( force || now.Year  != SaveData.SystemSaveData.OldPlayDate.Year
				  || now.Month != SaveData.SystemSaveData.OldPlayDate.Month
				  || now.Day   != SaveData.SystemSaveData.OldPlayDate.Day )		// 日付が変わったなあ
		{
			SaveData.SystemSaveData.OldPlayDate = now;
			SaveData.Save();
			return true;
		}else{
			SaveData.SystemSaveData.OldPlayDate = now;
			SaveData.Save();
		}
		return false;
	}

	// シーンにあるコントローラを抽出するための関数です
	// name はUICamera以下にあるオブジェクトへのパスです
	// 例）menu_manager/UI/UICamera/Anchor Center/Panel Title
	// "Anchor Center/Panel Title" が第一引数になる
	// UIコントローラはUIControllerを継承しているので型推論できる
	T GetUIController<T>(string name) where T : UIController
	{
		Transform target = transform.FindChild(name);
		if (target == null) return null;
		// GetComponent<T> returns null when the found object has no component of type T.
		return target.gameObject.GetComponent<T>();
	}

	MessageData LoadMessageData(string path)
	{
		// English is the fallback for every other language: "Message/Game" under Japanese loads
		// "Message/Game_ja.msg". Resources.Load returns null for a missing asset, and the message
		// getters then return null.
		string lang = "_en";
		switch(Property.language) {
		case SystemLanguage.Japanese:
			lang = "_ja";
			break;
		case SystemLanguage.Chinese:
			lang = "_ch";
			break;
		case SystemLanguage.Korean:
			lang = "_kr";
			break;
		default:
			break;
		}
		return (MessageData)Resources.Load(path + lang + ".msg", typeof(MessageData));
	}

	public void PostTwitter(string message, Action action = null)
	{
		string fmt = "https://twitter.com/intent/tweet?text={0}";
		string url = string.Format(fmt, Uri.EscapeDataString(message));
		Application.OpenURL(url);
	}

	public void PostLine(string message, Action action = null)
	{
		string packageName = "jp.naver.line.android";
		if(Native.checkInstallPackage( packageName ))
		{
			string fmt = "line://msg/text/{0}";
			string url = string.Format(fmt, Uri.EscapeDataString(message));
			Native.OpenURL(url);
			
		}
	}
	public void PostGooglePlus(string message)
	{
		Native.postGooglePlus(message);
	}

	// 共通メッセージの取得です
	public string GetCommonMessage(Message.Common_msg id)
	{
		if (m_CommonMessageData == null) {
			return null;
		}
		return m_CommonMessageData.GetString((int)id);
	}
	/// <summary>
	/// Enum.Parse needs the exact, case-sensitive Common_msg member name and throws
	/// ArgumentException otherwise; a missing table still returns null first.
	/// </summary>
	public string GetCommonMessage(string gameMessageKey)
	{
		if (m_CommonMessageData == null) {
			return null;
		}

		int messageKey = (int)System.Enum.Parse(typeof(Message.Common_msg), gameMessageKey);
		return m_CommonMessageData.GetString(messageKey);
	}

	// ゲームプレイ用メッセージの取得です
	public string GetGameMessage(Message.Game_msg id)
	{
		if (m_GameMessageData == null) {
			return null;
		}
		return m_GameMessageData.GetString((int)id);
	}
	/// <summary>
	/// Lets callers build keys at runtime, as UIMap does with names like "AREA_04".
	/// </summary>
	public string GetGameMessage(string gameMessageKey)
	{
		if( m_GameMessageData == null){
			return null;
		}

		int messageKey = (int)Enum.Parse(typeof (Message.Game_msg), gameMessageKey);
		return m_GameMessageData.GetString( messageKey );
	}

	public bool CheckFadeOut()
	{
		if (m_FadeUI == null) {
			return false;
		}

		// Read through UIFilledSprite, while DispFade writes through AnimatedAlpha; both live on
		// m_FadeUI.
		var uiFaded = m_FadeUI.GetComponent<UIFilledSprite>();
		if (uiFaded == null) {
			return false;
		}

		// Only a full alpha of 1 counts as faded out.
		return uiFaded.alpha == 1.0f;
	}

	/// <summary>
	/// The collider is enabled as the fade-out starts, blocking touches during and after it; FadeIn
	/// disables it as soon as the fade-in starts.
	/// </summary>
	public void FadeOut(Action callback = null, float speed = 1.0f)
	{
		StartCoroutine(AnimationPlay(m_FadeUI, "FadeOut", callback, speed));
		BoxCollider col = m_FadeUI.GetComponent<BoxCollider>();
		if( col != null ){
			col.enabled = true;
		}
	}

	public void FadeIn(Action callback = null, float speed = 1.0f)
	{
		StartCoroutine(AnimationPlay(m_FadeUI, "FadeIn", callback, speed));
		BoxCollider col = m_FadeUI.GetComponent<BoxCollider>();
		if( col != null ){
			col.enabled = false;
		}
	}

	/// <summary>
	/// NikuOut reveals the stamps through NikuShow and NikuIn hides them through NikuHide, the same
	/// coroutines ShowStart and HideStart start.
	/// </summary>
	public void NikuOut(Action callback = null)
	{
		StartCoroutine(NikuShow(callback));
	}

	public void NikuIn(Action callback = null)
	{
		StartCoroutine(NikuHide(callback));
	}

	public void DispFade(float alpha)
	{
		if (m_FadeUI == null) {
			return;
		}

		var animatedAlpha = m_FadeUI.GetComponent<AnimatedAlpha>();
		if (animatedAlpha == null) {
			return;
		}

		//Alpha値が0以上なら、タッチを抑制する
		var box_collider = m_FadeUI.GetComponent<UnityEngine.BoxCollider>();
		if (box_collider != null) {
			// Any alpha of float.Epsilon or more, such as 0.01, blocks touches; only 0 or below
			// lets them through.
			box_collider.enabled = alpha >= float.Epsilon;
		}

		animatedAlpha.alpha = alpha;
	}

	/// <summary>
	/// Debug builds only toggle the test ad, if Start created one; release builds forward to the
	/// native ad layer.
	/// </summary>
	public void EnableAds(bool enable)
	{
		if (!Property.release) {
			// テスト広告があれば、テスト広告を表示切り替え
			if (m_TestAdd != null) {
				NGUITools.SetActive(m_TestAdd, enable);
			}
		} else {
			// 本物の広告を表示切り替え
			Native.enableAds (enable);
		}
	}

	/// <summary>
	/// Polls isPlaying once per frame until the clip ends. StartCoroutine runs up to the first
	/// yield at once, so with a null ui_object the callback fires inside the calling method. A
	/// speed of 2.0 halves the clip time.
	/// </summary>
	private IEnumerator AnimationPlay(GameObject ui_object, string animation_name, Action callback = null, float speed = 1.0f)
	{
		if (ui_object != null) {
            ui_object.animation.Play(animation_name);
			ui_object.animation[animation_name].speed = speed;
            while (true) {
                if(!ui_object.animation.isPlaying) break;
                yield return null;
            }
        }

		if (callback != null) {
			callback();
		}
	}

	/// <summary>
	/// Reports completion by SendMessage to callback_target instead of a delegate, and keeps the
	/// clip's current speed.
	/// </summary>
	private IEnumerator AnimationPlay(GameObject ui_object, string animation_name, GameObject callback_target, string method)
	{
		if (ui_object != null) {
            ui_object.animation.Play(animation_name);
            while (true) {
                if (!ui_object.animation.isPlaying) break;
                yield return null;
            }
        }

		if(callback_target != null) {
			callback_target.SendMessage (method);
		}
	}

	/// <summary>
	/// Adds the result panel for the current orientation under "Anchor Center"; returns null if the
	/// anchor, the instance or its UIResultClear is missing.
	/// </summary>
	public UIResultClear CreateResult( string score, int rank, bool isHighScore = false ){
		Transform t = transform.FindChild("Anchor Center");
		if (t == null) return null;

		GameObject result;
		if(App.GameControl.LandscapeMode ){
			result = NGUITools.AddChild(t.gameObject, m_ResultClearUI_Prefab_Landscape);
		} else {
			result = NGUITools.AddChild(t.gameObject, m_ResultClearUI_Prefab_Portrait);
		}
		if( result == null ) return null;

		UIResultClear resultClear = result.GetComponent<UIResultClear>();
		if( resultClear == null ) return null;
		resultClear.SetScoreAndRank( score, rank, isHighScore );
		return resultClear;
	}

	public UIResultClear CreateResult( string score, string rank, bool isHighScore = false ){
		Transform t = transform.FindChild("Anchor Center");
		if (t == null) return null;

		GameObject result;
		if(App.GameControl.LandscapeMode ){
			result = NGUITools.AddChild(t.gameObject, m_ResultClearUI_Prefab_Landscape);
		} else {
			result = NGUITools.AddChild(t.gameObject, m_ResultClearUI_Prefab_Portrait);
		}
		// Unlike the int overload, moves the panel to y = -62.5 and z = 3.0, keeping the prefab's
		// x.
		Vector3 pos = result.transform.localPosition;
		pos.y = -62.5f;
		result.transform.localPosition = new Vector3( pos.x, pos.y, 3.0f );

		UIResultClear resultClear = result.GetComponent<UIResultClear>();
		if( resultClear == null ) return null;
		resultClear.SetScoreAndRank( score, rank, isHighScore );
		return resultClear;
	}

	// 各シーンで使いそうなコントローラを抽出しておく

	// Menu
	public UIMenu Menu{
		get{ return m_MenuUI; }
	}
	// Game
	public UIController Game{
		get{ return m_GameUI; }
	}
	// Ranking
	public UIRanking Ranking{
		get{ return m_RankingUI; }
	}
	// HowTo
	public UIHowTo HowTo{
		get{ return m_HowToUI; }
	}
	// PauseMenu
	public UIPauseMenu PauseMenu{
		get{ return m_PauseMenu; }
	}
	// GameOver
	public UIGameOver GameOver{
		get{ return m_GameOver; }
	}
	// RegisterRanking
	public UIRegisterRanking RegisterRanking{
		get{ return m_RegisterRanking; }
	}
	// UIFortuneTelling
	public UIFortuneTelling FortuneTelling{
		get{ return m_FortuneTelling; }
	}
	// UIRecommendApp
	public UIRecommendApp RecommendApp{
		get{ return m_RecommendApp; }
	}
	// UIGooglePlus
	public UIGooglePlus GooglePlus{
		get{ return m_GooglePlus; }
	}
	// UISNS
	public UISNS SNSMenu{
		get{ return m_SNSMenu; }
	}
	// UIPrivacyPolicy
	public UIPrivacyPolicy PrivacyPolicy{
		get{ return m_PrivacyPolicy; }
	}
	// UIModeSelect
	public UIModeSelect ModeSelect{
		get{ return m_ModeSelectUI; }
	}
	// UIMatching
	public UIMatching Matching{
		get{ return m_MatchingUI; }
	}
	// UIMapMenu
	public UIMapMenu MapMenu{
		get{ return m_MapMenuUI; }
	}
	// UIMultiStart
	public UIMultiStart MultiStart{
		get{ return m_MultiStartUI; }
	}
	// UIMultiResult
	public UIMultiResult MultiResult{
		get{ return m_MultiResultUI; }
	}
	// UIAvatarSelect
	public UIAvatarSelect AvatarSelect{
		get{ return m_AvatarSelectUI; }
	}
	// UISound
	public UISound SoundSetting {
		get{ return m_Sound; }
	}
	// UIDialog
	public UIDialog Dialog {
		get{ return m_Dialog; }
	}

	public GameObject UICamera {
		get{
			// Without an inspector value, finds the child "Camera" on first access and caches it;
			// retries on each access while that child is absent.
			if(m_UICamera == null) {
				Transform t = transform.FindChild("Camera");
				if(t != null) {
					m_UICamera = t.gameObject;
				}
			}
			return m_UICamera;
		}
	}

	/// <summary>
	/// Sets InterstitialStateComp on every path, offline, on error or on success, so the wait loop
	/// in Start always ends. Any status other than "ALWAYS" or "DAY" maps to DISABLE; on error the
	/// state keeps its previous value, as it does for a reply without a status.
	/// </summary>
	public IEnumerator getInterstitial(string url) {
		//　オフラインならコンプリートにする
		if(!Native.IsConnectedNetwork()) {
			InterstitialStateComp = true;
			yield break;
		}

		WWW www = new WWW(url);
		yield return www;
		
		m_SendResponse = new JSONObject(www.text);
		//　エラーが無くてAPIの中身があるならデータを取得。
		if(www.error == null && m_SendResponse != null && m_SendResponse.GetField("status") != null){
			InterstitialStateName = m_SendResponse.GetField("status").str;
			if(InterstitialStateName == "ALWAYS"){InterstitialState = INTERSTITIAL_STATE.ALWAYS;
			}else if(InterstitialStateName == "DAY"){InterstitialState = INTERSTITIAL_STATE.DAY;
			}else 	{										  	InterstitialState = INTERSTITIAL_STATE.DISABLE;}

		}
		InterstitialStateComp = true;
	}

	public void NikuClear()
	{
		Vector3 pos = Vector3.zero;
		// Gives index 0 z = -1 and index 4 z = -5, as NikuShow does, then hides every stamp.
		for(int i = 0; i < m_StampObject.Length; i++) {
			pos = m_StampObject[i].transform.localPosition;
			//-Z座標で前後を決める。銅貨よりも手前に置く為+1
			pos.z = -(i+1);
			m_StampObject[i].transform.localPosition = pos;
			NGUITools.SetActive( m_StampObject[i].gameObject, false ); 
		}
	}

	public void ShowStart(Action callback = null)
	{
		StartCoroutine(NikuShow(callback));
	}
	
	public void HideStart(Action callback = null)
	{
		StartCoroutine(NikuHide(callback));
	}

	//　スタンプを表示
	private IEnumerator NikuShow(Action callback = null)
	{
		int index = 0;
		int handle = 0;
		if( m_StampObject == null ){ yield break; }
		// The handle lets the sound stop once the last stamp appears.
		handle = App.Sound.PlaySE("NIKU", 1.0f, 0.0f, true);
		
		Vector3 pos = Vector3.zero;
		for(int i = 0; i < m_StampObject.Length; i++) {
			pos = m_StampObject[i].transform.localPosition;
			//-Z座標で前後を決める。銅貨よりも手前に置く為+1
			pos.z = -(i+1);
			m_StampObject[i].transform.localPosition = pos;
		}
		// One stamp every 0.05 s in index order: 10 stamps take about 0.5 s before the sound stops
		// and the callback runs.
		while(m_StampObject.Length > index){
			NGUITools.SetActive( m_StampObject[index].gameObject, true ); 
			index++;
			yield return new WaitForSeconds(0.05f);
		}
		App.Sound.StopSE(handle, 0.0f);
		if( callback != null ){
			callback();
		}
		yield return null;
	}

	//　スタンプを非表示
	private IEnumerator NikuHide(Action callback = null)
	{
		int index = 0;
		if( m_StampObject == null ){ yield break; }
		// Reverse order at the same 0.05 s step, so the last stamp shown is hidden first; an empty
		// array runs the callback at once.
		index = m_StampObject.Length - 1;
		while(index >= 0){
			m_StampObject[index].gameObject.SetActive(false); 
			index--;
			yield return new WaitForSeconds(0.05f);
		}
		if( callback != null ){
			callback();
		}
		yield return null;
	}
}// UIManager

/*
 * Shows the privacy policy in a web view. Open builds the view with the bundle id as a query
 * parameter, reserves a bottom margin and turns ads off. Close destroys the view and turns ads
 * back on. SetCloseButtonEvent points the close button at a caller's handler.
 */
using UnityEngine;

/// <summary>
/// プライバシーポリシー
/// </summary>
public class UIPrivacyPolicy : UIController
{
	public const string POLICY_URL ="http://www.app-maker.example/app/privacypolicy/";
	
	/// <summary>
	/// ウェブビュー
	/// </summary>
	private WebViewObject m_WebView;
	/// <summary>
	/// 閉じる通知ボタンメッセージ
	/// </summary>
	[SerializeField]
	private UIButtonMessage m_CloseButtonMessage;
	
	/// <summary>
	/// ウェブビューを開く
	/// </summary>
	public override void Open()
	{
		m_WebView = App.CreateWebView(UIPrivacyPolicy.POLICY_URL+"?app="+Property.BundleIdentifier, OnEvent,true);
		if( m_WebView != null ){
			float diff = 0.2f;
			if( App.GameControl.LandscapeMode ){
				diff = 0.1f;
			}
			// The bottom margin is a fraction of screen width: 20%, or 10% in landscape. For
			// example, a portrait width of 1080 px gives 216.
			int diff_height = (int)(Screen.width*diff);
			m_WebView.SetMargins(0,0,0,diff_height);
		}
		Native.enableAds(false);
		
		base.Open();
	}
	/// <summary>
	/// WebView取得メッセージ
	/// </summary>
	private void OnEvent(string message)
	{
		// Links reported by the page that contain "http" open in the external browser.
		if(message.Contains("http")){
			Application.OpenURL(message);
		}
	}
	/// <summary>
	/// ウェブビューを閉じる
	/// </summary>
	public override void Close()
	{
		if (m_WebView != null)
		{
			Destroy(m_WebView.gameObject);
		}
		Native.enableAds(true);
		
		base.Close();
	}
	/// <summary>
	/// 通知ボタンを設定
	/// </summary>
	/// <param name="target">イベントを発生させるターゲットのGameObject</param>
	/// <param name="func_name">イベントを発生させる対象の関数名</param>
	public void SetCloseButtonEvent(GameObject target, string func_name)
	{
		// The call does nothing when no close button message is assigned.
		if (null == m_CloseButtonMessage) return;
		m_CloseButtonMessage.target = target;
		m_CloseButtonMessage.functionName = func_name;
	}
}

/*
 * Shows the recommended-apps page in a web view and opens any link it reports in the external
 * browser. Closing the page destroys the view.
 */
using UnityEngine;

/// <summary>
/// The recommended apps page in a web view, with a close button whose event the opener sets.
/// </summary>
public class UIRecommendApp : UIController
{
	private WebViewObject m_WebView;

	[SerializeField] private UIButtonMessage m_CloseButtonMessage;

	public override void Open()
	{
		string window = App.GameControl.LandscapeMode ? "landscape" : "portrait";
		m_WebView = App.CreateWebView(Property.ApiUrl + "ads/recommend?app=" + Property.BundleIdentifier + "&window=" + window + "&market=" + GameControllerBase.MarketName(), OnEvent, true);
		// The bottom margin leaves room for the close button: 10% of the screen width in
		// landscape, 20% in portrait (1080 wide in portrait gives 216).
		m_WebView.SetMargins(0, 0, 0, (int)(Screen.width * (App.GameControl.LandscapeMode ? 0.1f : 0.2f)));
		base.Open();
	}

	private void OnEvent(string message)
	{
		// Only messages containing "http" are opened; all others are ignored.
		if (message.Contains("http"))
		{
			Application.OpenURL(message);
		}
	}

	public override void Close()
	{
		// The view exists only after Open, so Close may come first.
		if (m_WebView != null)
		{
			Destroy(m_WebView.gameObject);
		}
		base.Close();
	}

	public void SetCloseButtonEvent(GameObject target, string functionName)
	{
		m_CloseButtonMessage.target = target;
		m_CloseButtonMessage.functionName = functionName;
	}
}

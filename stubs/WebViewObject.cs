// Stand-in for the native web view plugin: keeps the page URL, margins and visibility for the start's `show`;
// the start's `webview TEXT` calls the callback as the page would.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	private Action<string> m_Callback;

	public string Url { get; private set; }
	public string Margins { get; private set; }
	public bool Visible { get; private set; }

	public void Init(Action<string> callback, bool transparent) { m_Callback = callback; }
	public void LoadURL(string url) { Url = url; }
	public void SetMargins(int left, int top, int right, int bottom) { Margins = left + "," + top + "," + right + "," + bottom; }
	public void SetVisibility(bool visibility) { Visible = visibility; }

	/// <summary>What the page sends to the game.</summary>
	public void PageMessage(string message)
	{
		if (m_Callback != null) { m_Callback(message); }
	}
}

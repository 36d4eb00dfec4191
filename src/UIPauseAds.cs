/*
 * Shows a paged list of advertised apps on the pause screen. Start hides the image and title,
 * disables the panel and requests a JSON list. On a non-empty reply it enables the panel, stores
 * each ad's icon, link and title in AdList, and loads the first icon. The prev/next buttons move a
 * wrapping index and load that icon. Pressing the icon opens the current ad's link and logs a page
 * view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIPauseAds:MonoBehaviour
{
	#region Property
	private static readonly string ICON_PREFIX = "AdsIcon_";
	#endregion

	private string m_url;

	private bool m_requested;

	private int m_Index;

	private Transform m_SpriteBg;
	private UITexture m_AdTexture;
	private TextMesh  m_Text;

	private UIPanel	m_Panel;

	// アイコン画像とタッチ時に遷移させるリンクのリスト
	public List<AdModel> AdList = new List<AdModel>();

	void Start()
	{
		// m_requested is set only after a non-empty reply, so a later Start skips both the request
		// and the child lookups.
		if(m_requested)
		{
			return;
		}

		m_SpriteBg		= this.transform.FindChild("Sprite (BackGround)");
		m_AdTexture		= this.transform.FindChild("AdSprite").GetComponent<UITexture>();
		m_Text			= this.transform.FindChild("Text").GetComponent<TextMesh>();
		m_AdTexture.gameObject.SetActive(false);
		m_Text.gameObject.SetActive(false);
		m_Panel			= GetComponent<UIPanel>();
		m_Panel.enabled	= false;

		StartCoroutine(requestJSON());
	}

	// Jsonリクエスト
	private IEnumerator requestJSON()
	{
		// The query carries the bundle id, a landscape window, the market name and an interstitial
		// type.
		m_url = Property.ApiUrl  + "ads/recommendations?app=" + Property.BundleIdentifier + "&window=landscape&market="+ GameControllerBase.MarketName() +"&type=interstitial";

		WWW www = new WWW(m_url);
		
		// リクエストを待つ
		yield return www;
		
		if(!string.IsNullOrEmpty(www.text))
		{
			m_requested = true;

			IDictionary jsonData = (IDictionary)MiniJSON.Json.Deserialize(www.text);

			// Entries are read by the keys "icon", "url" and "title", and each value is cast to
			// string.
			if(jsonData != null && jsonData["ads"] != null)
			{
				// リクエストできたら表示
				m_Panel.enabled = true;

				int index = 0;
				IList ads = (IList)jsonData["ads"];
				
				foreach(IDictionary ad in ads)
				{
					AdModel adModel = new AdModel();

					adModel.icon  = (string)ad["icon"];
					adModel.url   = (string)ad["url"];
					adModel.title = (string)ad["title"];

					AdList.Add(adModel);

					// Only the first icon is fetched here. The others load as the user pages.
					if(index == 0)
					{
						StartCoroutine(requestImage(0));
					}

					index++;
				}
			}
		}

		// 通信失敗の場合
		if(www.error != null)
		{
			// On a network error the panel is disabled again, even if it was enabled above.
			m_Panel.enabled = false;
		}
		www.Dispose();
	}

	// 画像リクエスト
	// icon画像を再生毎に取ってくる
	private IEnumerator requestImage(int index)
	{
		WWW www = new WWW(AdList[index].icon);
		yield return www;

		Texture2D tex = www.texture;

		if(null != tex)
		{
			// 画像がない場合は、8x8のダミーが入るので、入ってきた時はなにもしない
			if(tex.width == 8 && tex.height == 8)
			{
				// An 8x8 texture counts as no image, so the previously shown icon and title stay
				// as they are.
				www.Dispose();
				yield break;
			}
			
			m_AdTexture.gameObject.SetActive(true);
			m_Text.gameObject.SetActive(true);

			m_AdTexture.mainTexture = tex;
			// Drawn at half pixel size, so a 128x128 icon is shown as 64x64.
			m_AdTexture.transform.localScale = new Vector3(tex.width*0.5f, tex.height*0.5f, 1.0f);
			m_Text.text = AdList[index].title;
		}

		www.Dispose();
	}
	
	// Left Right Button Event
	public void OnAddButtonIndex(int index)
	{
		// Wraps at both ends. With 3 ads, 0 - 1 gives 2 and 2 + 1 gives 0.
		m_Index += index;
		if(m_Index < 0){
			m_Index = AdList.Count - 1;
		} else if(m_Index >= AdList.Count){
			m_Index = 0;
		}

		StartCoroutine(requestImage(m_Index));
	}

	// Next PageButton UIButtonMessageで反応
	public void OnPushNext()
	{
		OnAddButtonIndex(1);
	}

	// Prev PageButton UIButtonMessageで反応
	public void OnPushPrev()
	{
		OnAddButtonIndex(-1);
	}

	// Icon Button UIButtonMessageで反応
	public void OnAdButtonPressed(GameObject Icon)
	{
		// The link comes from m_Index as kept by the paging buttons, not from the pressed object.
		Application.OpenURL(AdList[m_Index].url);
		Native.TrackPageView("/pause_ad/" + AdList[m_Index].title);
	}

	public class AdModel {
		public string title;
		public string icon;
		public string url;
	}

}

/*
 * Page indicator icon that shows one of two child sprites, both found by name in Awake, depending
 * on whether its page is the current one.
 */
using UnityEngine;

internal class PageIcon : MonoBehaviour
{
	private GameObject m_IconNowPage;

	private GameObject m_IconPage;

	private void Awake()
	{
		this.m_IconNowPage = base.transform.FindChild("Sprite (icon_nowpage)").gameObject;
		this.m_IconPage = base.transform.FindChild("Sprite (icon_page)").gameObject;
	}

	public void SetNowPage(bool is_nowpage)
	{
		NGUITools.SetActive(this.m_IconNowPage, is_nowpage);
		NGUITools.SetActive(this.m_IconPage, !is_nowpage);
	}
}

/*
 * How-to screen built as a horizontal strip of instruction pages. On first entry it creates
 * HowToPanelNum landscape or portrait page prefabs under a UIGrid. Each page gets previous and
 * next buttons except at the ends, a row of page icons with its own page highlighted, and a
 * numbered background sprite. Paging tweens this whole object by one grid cell width, and the
 * button lock holds until the tween's completion handler clears it. Close buttons on the pages can
 * be routed to a target chosen by the caller.
 */
using System;
using UnityEngine;

public class UIHowTo : UIController
{
	/// <summary>
	/// One page plus its own full set of page icons, one icon for every page.
	/// </summary>
	private struct PanelAndPageIconPair
	{
		public UIPanel m_Panel;

		public PageIcon[] m_PageIcons;
	}

	[SerializeField]
	private GameObject m_HowToPanel_Prefab;

	[SerializeField]
	private GameObject m_HowToPanel_Prefab_Landscape;

	[SerializeField]
	private GameObject m_NextButton_Prefab;

	[SerializeField]
	private GameObject m_PrevButton_Prefab;

	[SerializeField]
	private GameObject m_PageIcon;

	[SerializeField]
	private UIGrid m_Grid;

	/// <summary>
	/// Built once and kept, so later entries reuse the same pages.
	/// </summary>
	private UIHowTo.PanelAndPageIconPair[] m_HowToPanels;

	/// <summary>
	/// In landscape, page icons use this fixed local y instead of the height between the locators.
	/// </summary>
	[SerializeField]
	private float m_LandScpePageIcon_Y = -400f;

	private string m_SpriteName = "bg_howto";

	protected override void OnEnter()
	{
		if (this.App.GameControl.LandscapeMode)
		{
			// Landscape pages are 1200 units apart, while portrait keeps the grid's own cell
			// width. Paging moves by this value.
			this.m_Grid.cellWidth = 1200f;
		}
		this.App.UI.DispFade(0.5f);
		// Resetting x to 0 shows the first page on every entry, since paging only shifts this
		// object's x.
		base.transform.localPosition = new Vector3(0f, base.transform.localPosition.y, base.transform.localPosition.z);
		// Pages are built only on the first entry, so a later change of LandscapeMode does not
		// rebuild them.
		if (this.m_HowToPanels == null)
		{
			this.m_HowToPanels = new UIHowTo.PanelAndPageIconPair[this.App.GameControl.HowToPanelNum];
			for (int i = 0; i < this.App.GameControl.HowToPanelNum; i++)
			{
				GameObject panelObject;
				if (this.App.GameControl.LandscapeMode)
				{
					panelObject = (UnityEngine.Object.Instantiate(this.m_HowToPanel_Prefab_Landscape) as GameObject);
				}
				else
				{
					panelObject = (UnityEngine.Object.Instantiate(this.m_HowToPanel_Prefab) as GameObject);
				}
				if (panelObject != null)
				{
					panelObject.transform.parent = this.m_Grid.transform;
					this.m_HowToPanels[i].m_Panel = panelObject.GetComponent<UIPanel>();
					if (this.m_HowToPanels[i].m_Panel != null)
					{
						Transform prevLocator = this.m_HowToPanels[i].m_Panel.transform.FindChild("PrevButtonLocator");
						Transform nextLocator = this.m_HowToPanels[i].m_Panel.transform.FindChild("NextButtonLocator");
						// The first page gets no previous button and the last gets no next button,
						// so a single page gets neither.
						if (i != 0)
						{
							GameObject prevButton = UnityEngine.Object.Instantiate(this.m_PrevButton_Prefab) as GameObject;
							if (prevButton != null)
							{
								prevButton.transform.parent = prevLocator;
								prevButton.transform.localPosition = Vector3.zero;
								UIButtonMessage prevMessage = prevButton.GetComponent<UIButtonMessage>();
								if (prevMessage != null)
								{
									// The button's message goes to this object, where the paging
									// handlers live.
									prevMessage.target = base.gameObject;
								}
							}
						}
						if (i != this.App.GameControl.HowToPanelNum - 1)
						{
							GameObject nextButton = UnityEngine.Object.Instantiate(this.m_NextButton_Prefab) as GameObject;
							if (nextButton != null)
							{
								nextButton.transform.parent = nextLocator;
								nextButton.transform.localPosition = Vector3.zero;
								UIButtonMessage nextMessage = nextButton.GetComponent<UIButtonMessage>();
								if (nextMessage != null)
								{
									nextMessage.target = base.gameObject;
								}
							}
						}
						// Icons are placed only when there are two or more pages. They are spaced
						// evenly, strictly between the two locators.
						if (this.App.GameControl.HowToPanelNum > 1)
						{
							// Example with 3 pages and locators at x -300 and 300: the step is 600
							// / 4 = 150, so the icons sit at -150, 0 and 150.
							Vector3 iconStep = (nextLocator.localPosition - prevLocator.localPosition) / (this.App.GameControl.HowToPanelNum + 1);
							this.m_HowToPanels[i].m_PageIcons = new PageIcon[this.App.GameControl.HowToPanelNum];
							for (int j = 0; j < this.App.GameControl.HowToPanelNum; j++)
							{
								GameObject iconObject = NGUITools.AddChild(this.m_HowToPanels[i].m_Panel.gameObject, this.m_PageIcon);
								if (iconObject != null)
								{
									this.m_HowToPanels[i].m_PageIcons[j] = iconObject.GetComponent<PageIcon>();
									if (this.m_HowToPanels[i].m_PageIcons[j] != null)
									{
										// Each page highlights the icon whose index equals its
										// own.
										this.m_HowToPanels[i].m_PageIcons[j].SetNowPage(i == j);
										this.m_HowToPanels[i].m_PageIcons[j].transform.localPosition = prevLocator.localPosition + iconStep * (j + 1);
										if (this.App.GameControl.LandscapeMode)
										{
											this.m_HowToPanels[i].m_PageIcons[j].transform.localPosition = new Vector3(this.m_HowToPanels[i].m_PageIcons[j].transform.localPosition.x, this.m_LandScpePageIcon_Y, this.m_HowToPanels[i].m_PageIcons[j].transform.localPosition.z);
										}
									}
								}
							}
						}
						Transform spriteTrans = panelObject.transform.FindChild("Sprite");
						if (spriteTrans != null)
						{
							UISprite sprite = spriteTrans.gameObject.GetComponent<UISprite>();
							if (sprite != null)
							{
								// The background sprite is bg_howto plus the two-digit page index,
								// so index 0 uses bg_howto00 and index 3 uses bg_howto03.
								sprite.spriteName = this.m_SpriteName + i.ToString("D2");
							}
						}
						// Position and scale are reset after parenting, and the grid sets the
						// final positions when it repositions.
						panelObject.transform.localPosition = Vector3.zero;
						panelObject.transform.localScale = Vector3.one;
						NGUITools.SetActive(panelObject, true);
					}
				}
			}
			// Reposition runs once, after all pages exist.
			this.m_Grid.Reposition();
		}
	}

	public override void Close()
	{
		this.App.UI.FadeIn(null, 1f);
		base.Close();
	}

	/// <summary>
	/// Completion handler for both paging tweens. Clearing the lock allows the next page turn.
	/// </summary>
	private void OnCompleteMoveHowTwo()
	{
		this.ButtonLock = false;
	}

	/// <summary>
	/// Must be called after OnEnter has built the pages, because m_HowToPanels is null until then.
	/// </summary>
	public void SetCloseButtonCallbackTarget(GameObject target)
	{
		for (int i = 0; i < this.m_HowToPanels.GetLength(0); i++)
		{
			if (this.m_HowToPanels[i].m_Panel != null)
			{
				Transform closeButton = this.m_HowToPanels[i].m_Panel.transform.FindChild("Button Close");
				if (closeButton != null)
				{
					UIButtonMessage message = closeButton.gameObject.GetComponent<UIButtonMessage>();
					if (message != null)
					{
						message.target = target;
					}
				}
			}
		}
	}

	private void OnPushNextHowTo()
	{
		base.OnButtonPush(delegate
		{
			// Next slides the strip left by one cell, for example from x 0 to -1200 in landscape.
			// The last page has no next button, which keeps paging within the strip.
			float x = base.transform.localPosition.x - this.m_Grid.cellWidth;
			iTween.MoveTo(base.gameObject, iTween.Hash(new object[]
			{
				"ignoretimescale",
				true,
				"x",
				x,
				"islocal",
				true,
				"oncomplete",
				"OnCompleteMoveHowTwo"
			}));
		});
	}

	private void OnPushPrevHowTo()
	{
		base.OnButtonPush(delegate
		{
			// Previous slides the strip right by one cell. The first page has no previous button.
			float x = base.transform.localPosition.x + this.m_Grid.cellWidth;
			iTween.MoveTo(base.gameObject, iTween.Hash(new object[]
			{
				"ignoretimescale",
				true,
				"x",
				x,
				"islocal",
				true,
				"oncomplete",
				"OnCompleteMoveHowTwo"
			}));
		});
	}
}

using System;
using UnityEngine;

public class UIHowTo : UIController
{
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

	private UIHowTo.PanelAndPageIconPair[] m_HowToPanels;

	[SerializeField]
	private float m_LandScpePageIcon_Y = -400f;

	private string m_SpriteName = "bg_howto";

	/// <summary>
	/// Resets to page one on each entry. The panels are built only once, on first entry, so
	/// switching orientation later keeps the first layout.
	/// </summary>
	protected override void OnEnter()
	{
		if (this.App.GameControl.LandscapeMode)
		{
			this.m_Grid.cellWidth = 1200f;
		}
		this.App.UI.DispFade(0.5f);
		base.transform.localPosition = new Vector3(0f, base.transform.localPosition.y, base.transform.localPosition.z);
		if (this.m_HowToPanels == null)
		{
			this.m_HowToPanels = new UIHowTo.PanelAndPageIconPair[this.App.GameControl.HowToPanelNum];
			for (int i = 0; i < this.App.GameControl.HowToPanelNum; i++)
			{
				GameObject gameObject;
				if (this.App.GameControl.LandscapeMode)
				{
					gameObject = (UnityEngine.Object.Instantiate(this.m_HowToPanel_Prefab_Landscape) as GameObject);
				}
				else
				{
					gameObject = (UnityEngine.Object.Instantiate(this.m_HowToPanel_Prefab) as GameObject);
				}
				if (!(gameObject == null))
				{
					gameObject.transform.parent = this.m_Grid.transform;
					this.m_HowToPanels[i].m_Panel = gameObject.GetComponent<UIPanel>();
					if (!(this.m_HowToPanels[i].m_Panel == null))
					{
						Transform transform = this.m_HowToPanels[i].m_Panel.transform.FindChild("PrevButtonLocator");
						Transform transform2 = this.m_HowToPanels[i].m_Panel.transform.FindChild("NextButtonLocator");
						// The first page gets no Prev button and the last gets no Next button. The
						// buttons send their messages to this object.
						if (i != 0)
						{
							GameObject gameObject2 = UnityEngine.Object.Instantiate(this.m_PrevButton_Prefab) as GameObject;
							if (gameObject2 != null)
							{
								gameObject2.transform.parent = transform;
								gameObject2.transform.localPosition = Vector3.zero;
								UIButtonMessage component = gameObject2.GetComponent<UIButtonMessage>();
								if (component != null)
								{
									component.target = base.gameObject;
								}
							}
						}
						if (i != this.App.GameControl.HowToPanelNum - 1)
						{
							GameObject gameObject3 = UnityEngine.Object.Instantiate(this.m_NextButton_Prefab) as GameObject;
							if (gameObject3 != null)
							{
								gameObject3.transform.parent = transform2;
								gameObject3.transform.localPosition = Vector3.zero;
								UIButtonMessage component2 = gameObject3.GetComponent<UIButtonMessage>();
								if (component2 != null)
								{
									component2.target = base.gameObject;
								}
							}
						}
						// Page dots are spaced evenly between the two locators in HowToPanelNum +
						// 1 steps, e.g. 3 pages give dots at 1/4, 2/4 and 3/4 of the gap. The dot
						// for the panel's own index is lit.
						if (this.App.GameControl.HowToPanelNum > 1)
						{
							Vector3 vector = (transform2.localPosition - transform.localPosition) / (float)(this.App.GameControl.HowToPanelNum + 1);
							this.m_HowToPanels[i].m_PageIcons = new PageIcon[this.App.GameControl.HowToPanelNum];
							for (int j = 0; j < this.App.GameControl.HowToPanelNum; j++)
							{
								GameObject gameObject4 = NGUITools.AddChild(this.m_HowToPanels[i].m_Panel.gameObject, this.m_PageIcon);
								if (!(gameObject4 == null))
								{
									this.m_HowToPanels[i].m_PageIcons[j] = gameObject4.GetComponent<PageIcon>();
									if (!(this.m_HowToPanels[i].m_PageIcons[j] == null))
									{
										this.m_HowToPanels[i].m_PageIcons[j].SetNowPage(i == j);
										this.m_HowToPanels[i].m_PageIcons[j].transform.localPosition = transform.localPosition + vector * (float)(j + 1);
										if (this.App.GameControl.LandscapeMode)
										{
											this.m_HowToPanels[i].m_PageIcons[j].transform.localPosition = new Vector3(this.m_HowToPanels[i].m_PageIcons[j].transform.localPosition.x, this.m_LandScpePageIcon_Y, this.m_HowToPanels[i].m_PageIcons[j].transform.localPosition.z);
										}
									}
								}
							}
						}
						Transform transform3 = gameObject.transform.FindChild("Sprite");
						if (transform3 != null)
						{
							UISprite component3 = transform3.gameObject.GetComponent<UISprite>();
							if (component3 != null)
							{
								// Backgrounds are "bg_howto00", "bg_howto01" and so on.
								component3.spriteName = this.m_SpriteName + i.ToString("D2");
							}
						}
						gameObject.transform.localPosition = Vector3.zero;
						gameObject.transform.localScale = Vector3.one;
						NGUITools.SetActive(gameObject, true);
					}
				}
			}
			this.m_Grid.Reposition();
		}
	}

	public override void Close()
	{
		this.App.UI.FadeIn(null, 1f);
		base.Close();
	}

	private void OnCompleteMoveHowTwo()
	{
		this.ButtonLock = false;
	}

	/// <summary>
	/// Must be called after OnEnter has built the panels, or m_HowToPanels is null.
	/// </summary>
	public void SetCloseButtonCallbackTarget(GameObject target)
	{
		for (int i = 0; i < this.m_HowToPanels.GetLength(0); i++)
		{
			if (!(this.m_HowToPanels[i].m_Panel == null))
			{
				Transform transform = this.m_HowToPanels[i].m_Panel.transform.FindChild("Button Close");
				if (!(transform == null))
				{
					UIButtonMessage component = transform.gameObject.GetComponent<UIButtonMessage>();
					if (component != null)
					{
						component.target = target;
					}
				}
			}
		}
	}

	/// <summary>
	/// Slides by one cell; the button lock is released only in OnCompleteMoveHowTwo, so taps are
	/// ignored during the move. Nothing here limits the slide to the number of pages.
	/// </summary>
	private void OnPushNextHowTo()
	{
		base.OnButtonPush(delegate
		{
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

/*
 * Shows one map area as locked or unlocked by switching its child sprites on and off, and can play
 * an unlock animation. Both public methods scan CustomSaveData.save_field.areaUnlocked to find the
 * highest unlocked area. Only the area whose index matches that one keeps the m_YouNeko marker
 * visible. UpdateAreaStatus reports back through its optional callback. The animated path passes
 * its own index once the final scale punch ends, while the instant and locked paths pass -1
 * straight away.
 */
using System;
using UnityEngine;

public class MapArea : MonoBehaviour
{
	[SerializeField]
	private UISprite m_AreaGround;

	[SerializeField]
	private UISprite m_BlackNeko;

	[SerializeField]
	private UISprite m_YouNeko;

	[SerializeField]
	private UISprite m_Flag;

	[SerializeField]
	private UISprite m_Mask;

	[SerializeField]
	private UISprite m_Symbol;

	[SerializeField]
	private UISprite m_Shadow;

	private static readonly Color[] AREA_COLORS = new Color[]
	{
		new Color(1f, 0.46666667f, 0.3254902f, 1f),
		new Color(0.5921569f, 0.8235294f, 0.21568628f, 1f)
	};

	/// <summary>
	/// Black at 60% alpha. It dims a locked area and is also the start value of the unlock fade.
	/// </summary>
	private static readonly Color MASK_COLOR = new Color(0f, 0f, 0f, 0.6f);

	private void Awake()
	{
	}

	/// <summary>
	/// index must be this area's position in areaUnlocked for the marker check to work. The default
	/// -1 never equals latestArea, which is at least 0, so with -1 the marker is hidden.
	/// </summary>
	public void UpdateAreaStatus(bool unlocked, bool animFlag = false, int index = -1, DelegateUpdateAreaStatusCallback callback = null)
	{
		// latestArea ends as the highest unlocked area among MAP_01..MAP_11, so areaUnlocked must
		// hold at least 11 entries. Only that area keeps m_YouNeko visible.
		int latestArea = 0;
		for (int i = 0; i <= (int)Property.TAG_MAP_AREA.MAP_11; i++)
		{
			if (CustomSaveData.save_field.areaUnlocked[i])
			{
				latestArea = i;
			}
		}
		if (unlocked)
		{
			// The unlock animation runs three tweens from one call. The marker drops from 300
			// units above its place over one second, and the mask fades from MASK_COLOR to clear
			// over one second. After a one-second delay, the whole area punches in scale for half
			// a second.
			if (animFlag)
			{
				this.m_YouNeko.gameObject.SetActive(true);
				// The resting position is read before the marker is shifted up, so the drop tween
				// ends exactly where the marker was placed.
				Vector3 localPosition = this.m_YouNeko.transform.localPosition;
				Vector3 position = localPosition + Vector3.up * 300f;
				this.m_YouNeko.transform.localPosition = position;
				iTween.MoveTo(this.m_YouNeko.gameObject, iTween.Hash(new object[]
				{
					"position",
					localPosition,
					"time",
					1f,
					"islocal",
					true,
					"easetype",
					iTween.EaseType.easeInSine,
					"oncomplete",
					new Action<Vector3>(delegate(Vector3 v)
					{
					})
				}));
				this.m_Mask.gameObject.SetActive(true);
				Color to = new Color(0f, 0f, 0f, 0f);
				Color from = MapArea.MASK_COLOR;
				iTween.ValueTo(this.m_Mask.gameObject, iTween.Hash(new object[]
				{
					"from",
					from,
					"to",
					to,
					"time",
					1f,
					"islocal",
					true,
					"onupdate",
					new Action<Color>(delegate(Color c)
					{
						this.m_Mask.color = c;
					}),
					"oncomplete",
					new Action<Color>(delegate(Color c)
					{
						// Mask and shadow are disabled only once the fade has reached transparent.
						this.m_Mask.gameObject.SetActive(false);
						this.m_Shadow.gameObject.SetActive(false);
					})
				}));
				iTween.PunchScale(base.gameObject, iTween.Hash(new object[]
				{
					"amount",
					Vector3.one * 1.2f,
					"delay",
					1f,
					"time",
					0.5f,
					"islocal",
					true,
					"oncomplete",
					new Action<Vector3>(delegate(Vector3 v)
					{
						// This is the only place the animated path calls back, about 1.5 seconds
						// after the call, and only with a real index.
						if (callback != null && index != -1)
						{
							callback(index);
						}
					})
				}));
				// These lines run at once, before any tween has advanced. The marker enabled at
				// the start of this branch is hidden again unless this is the latest area, so the
				// drop is visible only there.
				this.m_BlackNeko.gameObject.SetActive(false);
				this.m_Flag.gameObject.SetActive(false);
				if (index == latestArea)
				{
					this.m_YouNeko.gameObject.SetActive(true);
				}
				else
				{
					this.m_YouNeko.gameObject.SetActive(false);
				}
			}
			else
			{
				// Instant unlocked state: ground and symbol are shown, overlays are hidden, and
				// the callback gets -1 since nothing is animating.
				this.m_BlackNeko.gameObject.SetActive(false);
				if (index == latestArea)
				{
					this.m_YouNeko.gameObject.SetActive(true);
				}
				else
				{
					this.m_YouNeko.gameObject.SetActive(false);
				}
				this.m_Flag.gameObject.SetActive(false);
				this.m_Mask.gameObject.SetActive(false);
				this.m_Shadow.gameObject.SetActive(false);
				this.m_AreaGround.gameObject.SetActive(true);
				this.m_Symbol.gameObject.SetActive(true);
				if (callback != null)
				{
					callback(-1);
				}
			}
		}
		else
		{
			// Locked state: m_BlackNeko and the full mask are shown. Ground, symbol and shadow are
			// left as they are.
			this.m_BlackNeko.gameObject.SetActive(true);
			this.m_YouNeko.gameObject.SetActive(false);
			this.m_Flag.gameObject.SetActive(false);
			this.m_Mask.gameObject.SetActive(true);
			this.m_Mask.color = MapArea.MASK_COLOR;
			if (callback != null)
			{
				callback(-1);
			}
		}
	}

	/// <summary>
	/// Hides the marker on any area other than the latest unlocked one. On the latest area it does
	/// nothing, so it never turns the marker on.
	/// </summary>
	public void HideYouNeko(int index)
	{
		int latestArea = 0;
		for (int i = 0; i <= (int)Property.TAG_MAP_AREA.MAP_11; i++)
		{
			if (CustomSaveData.save_field.areaUnlocked[i])
			{
				latestArea = i;
			}
		}
		// The null check lets a MapArea with no marker assigned pass through without error.
		if (this.m_YouNeko != null && index != latestArea)
		{
			this.m_YouNeko.gameObject.SetActive(false);
		}
	}
}

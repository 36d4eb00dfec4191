using System;
using System.Collections.Generic;
using UnityEngine;

public class NekoLoader : MonoBehaviour
{
	private List<exSprite> m_Sprites;

	private Transform m_CacheTrans;

	public exAtlas m_StayAtlas;

	public exAtlas m_ChainAtlas;

	/// <summary>
	/// Only direct children named "item" that carry an exSprite are collected, laid out 60 units
	/// apart to the left in child order and turned 90 degrees.
	/// </summary>
	private void Awake()
	{
		this.m_CacheTrans = base.transform;
		this.m_Sprites = new List<exSprite>();
		int num = 0;
		foreach (Transform transform in this.m_CacheTrans)
		{
			if (!(transform.name != "item"))
			{
				exSprite component = transform.GetComponent<exSprite>();
				if (!(component == null))
				{
					component.transform.localPosition = Vector3.left * 60f * (float)(num++);
					component.transform.localRotation = Quaternion.Euler(Vector3.forward * 90f);
					this.m_Sprites.Add(component);
				}
			}
		}
	}

	/// <summary>
	/// Stops any earlier tween on this object first so repeated calls do not stack loops.
	/// </summary>
	public void Anim()
	{
		iTween.Stop(base.gameObject);
		PuzzleKind iKind = PuzzleKind.PANEL_01;
		// Picks the panel kind from the avatar; any other index keeps PANEL_01.
		switch (CustomSaveData.save_field.avatarIndex)
		{
		case 0:
			iKind = PuzzleKind.PANEL_03;
			break;
		case 1:
			iKind = PuzzleKind.PANEL_04;
			break;
		case 2:
			iKind = PuzzleKind.PANEL_02;
			break;
		case 3:
			iKind = PuzzleKind.PANEL_01;
			break;
		}
		iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
		{
			"from",
			0f,
			"to",
			1f,
			"time",
			0.5f,
			"looptype",
			iTween.LoopType.pingPong,
			"onupdate",
			new Action<float>(delegate(float v)
			{
				int count = this.m_Sprites.Count;
				// v in 0..1 is split into count equal steps. For example with 5 sprites, v = 0.45
				// gives 2, showing sprites 0..2. v = 1 would give 5, so it is clamped to 4. An
				// empty sprite list would divide by zero.
				float num = 1f / (float)count;
				int num2 = (int)(v / num);
				if (num2 >= count)
				{
					num2 = count - 1;
				}
				for (int j = 0; j <= num2; j++)
				{
					exSprite exSprite = this.m_Sprites[j];
					exAtlas atlas = null;
					string name = null;
					// A single visible sprite uses the stay atlas head; longer chains use tail,
					// body pieces and a head at the end.
					if (j == 0 && j == num2)
					{
						atlas = this.m_StayAtlas;
						name = this.GetPanelName(iKind, PanelParts.DEFAULT_HEAD);
					}
					else if (j == 0)
					{
						atlas = this.m_ChainAtlas;
						name = this.GetPanelName(iKind, PanelParts.CONNECT_TAIL01);
					}
					else if (j == num2)
					{
						atlas = this.m_ChainAtlas;
						name = this.GetPanelName(iKind, PanelParts.CONNECT_HEAD01);
					}
					else
					{
						atlas = this.m_ChainAtlas;
						name = this.GetPanelName(iKind, PanelParts.CONNECT_BODY11_S);
					}
					exSprite.gameObject.SetActive(true);
					exSprite.SetSprite(atlas, atlas.GetIndexByName(name), false);
				}
				for (int k = num2 + 1; k < count; k++)
				{
					this.m_Sprites[k].gameObject.SetActive(false);
				}
			})
		}));
	}

	/// <summary>
	/// Builds "&lt;head&gt;_&lt;kind&gt;_&lt;part&gt;" from GameParameter tables.
	/// </summary>
	public string GetPanelName(PuzzleKind iKind, PanelParts iPart)
	{
		string text = GameParameter.PanelTexNameHead;
		text = string.Concat(new string[]
		{
			text,
			"_",
			this.GetKindName(iKind),
			"_",
			this.GetPartName(iPart)
		});
		return text;
	}

	public string GetKindName(PuzzleKind iKind)
	{
		return GameParameter.PanelTexNameKinds[(int)iKind];
	}

	public string GetPartName(PanelParts iPart)
	{
		return GameParameter.GetPanelTexNameParts(iPart);
	}
}

/*
 * Animates the "item" child sprites as a chain of puzzle panels that grows and shrinks, drawn in
 * the style of the chosen avatar. Awake collects the sprites and lays them out in a row. Anim
 * picks the panel kind from avatarIndex and ping-pongs a value from 0 to 1 whose level decides how
 * many sprites are shown. Head, body and tail pieces are chosen by each sprite's position in the
 * chain, and their names are built from GameParameter's texture name parts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NekoLoader : MonoBehaviour
{
	private List<exSprite> m_Sprites;

	private Transform m_CacheTrans;

	public exAtlas m_StayAtlas;

	public exAtlas m_ChainAtlas;

	private void Awake()
	{
		this.m_CacheTrans = base.transform;
		this.m_Sprites = new List<exSprite>();
		int index = 0;
		foreach (Transform child in this.m_CacheTrans)
		{
			if (child.name == "item")
			{
				exSprite sprite = child.GetComponent<exSprite>();
				if (sprite != null)
				{
					// Each item sits 60 units further left than the one before and is turned 90
					// degrees about Z. index counts only children that have an exSprite.
					sprite.transform.localPosition = Vector3.left * 60f * index++;
					sprite.transform.localRotation = Quaternion.Euler(Vector3.forward * 90f);
					this.m_Sprites.Add(sprite);
				}
			}
		}
	}

	public void Anim()
	{
		// Stopping first keeps repeated calls from stacking looping tweens on this object.
		iTween.Stop(base.gameObject);
		PuzzleKind iKind = PuzzleKind.PANEL_01;
		// Avatars 0 to 3 map to panels 03, 04, 02 and 01. Any other value keeps PANEL_01.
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
				// Example with 4 sprites: step is 0.25, so v = 0.6 gives last = 2 and sprites 0 to
				// 2 show while sprite 3 hides. v = 1 gives 4, which is clamped to 3.
				int count = this.m_Sprites.Count;
				float step = 1f / count;
				int last = (int)(v / step);
				if (last >= count)
				{
					last = count - 1;
				}
				for (int j = 0; j <= last; j++)
				{
					exSprite sprite = this.m_Sprites[j];
					exAtlas atlas = null;
					string name = null;
					// A single visible sprite uses the stay atlas's default head. Longer chains
					// use the chain atlas, with the tail at index 0, the head at the last visible
					// index and body pieces in between.
					if (j == 0 && j == last)
					{
						atlas = this.m_StayAtlas;
						name = this.GetPanelName(iKind, PanelParts.DEFAULT_HEAD);
					}
					else if (j == 0)
					{
						atlas = this.m_ChainAtlas;
						name = this.GetPanelName(iKind, PanelParts.CONNECT_TAIL01);
					}
					else if (j == last)
					{
						atlas = this.m_ChainAtlas;
						name = this.GetPanelName(iKind, PanelParts.CONNECT_HEAD01);
					}
					else
					{
						atlas = this.m_ChainAtlas;
						name = this.GetPanelName(iKind, PanelParts.CONNECT_BODY11_S);
					}
					sprite.gameObject.SetActive(true);
					sprite.SetSprite(atlas, atlas.GetIndexByName(name), false);
				}
				for (int k = last + 1; k < count; k++)
				{
					this.m_Sprites[k].gameObject.SetActive(false);
				}
			})
		}));
	}

	/// <summary>
	/// The name is the head, the kind and the part joined by underscores.
	/// </summary>
	public string GetPanelName(PuzzleKind iKind, PanelParts iPart)
	{
		return GameParameter.PanelTexNameHead + "_" + this.GetKindName(iKind) + "_" + this.GetPartName(iPart);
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

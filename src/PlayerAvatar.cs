/*
 * Draws a player's cat sprite in a normal or damage pose, with a name label and timed line and "!"
 * markers. The timed methods start coroutines that show a marker or pose, wait, and then restore
 * it. SetKind has to come before SetSprite, because the kind picks the colour letter in the sprite
 * name. SetSprite is the only place m_Mode changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameDataEditor;
using Miscs;
using enums;

public class PlayerAvatar : MonoBehaviour {

	[SerializeField] GameObject 	m_Line;		// 線 
	[SerializeField] GameObject 	m_Caution;	// 「！」
	[SerializeField] exSprite 		m_Sprite;
	[SerializeField] exSpriteFont 	m_NameLabel;

	int 				m_KindIndex;

	Mode 				m_Mode;

	public enum Mode {
		NORMAL,
		DAMAGE,
	}

	/// <summary>
	///  線表示
	/// </summary>
	public void ShowEmoLine(float timeout)
	{
		// Timed line requests are dropped while the damage sprite is showing.
		if(m_Mode == Mode.DAMAGE)
		{
			return;
		}

		StartCoroutine(IE_ShowEmoLine(timeout));
	}

	/// <summary>
	/// Each call runs its own coroutine, so when calls overlap, the first one to finish hides the
	/// line.
	/// </summary>
	private IEnumerator IE_ShowEmoLine(float timeout)
	{
		ShowEmoLine(true);
		yield return new WaitForSeconds(timeout);
		ShowEmoLine(false);
	}

	/// <summary>
	///  線表示
	/// </summary>
	public void ShowEmoLine(bool visible)
	{
		m_Line.SetActive(visible);
	}

	/// <summary>
	///  ！マーク表示
	/// </summary>
	public void ShowEmoCaution(float timeout)
	{
		StartCoroutine(IE_ShowEmoCaution(timeout));
	}

	private IEnumerator IE_ShowEmoCaution(float timeout)
	{
		ShowEmoCaution(true);
		yield return new WaitForSeconds(timeout);
		ShowEmoCaution(false);
	}

	/// <summary>
	///  ！マーク表示
	/// </summary>
	public void ShowEmoCaution(bool visible)
	{
		m_Caution.SetActive(visible);
	}

	/// <summary>
	///  ダメージ
	/// </summary>
	public void ShowDamage(float timeout)
	{
		StartCoroutine(IE_ShowDamage(timeout));
	}

	private IEnumerator IE_ShowDamage(float timeout)
	{
		SetSprite(Mode.DAMAGE);
		yield return new WaitForSeconds(timeout);
		SetSprite(Mode.NORMAL);
	}

	public void SetName(string name)
	{
		m_NameLabel.text = name;
	}

	public void SetKind(int kind)
	{
		m_KindIndex = kind;
	}

	public void SetSprite(Mode mode)
	{
		// Kinds outside 0 to 3 keep the default "r".
		string animalColor = "r";

		switch(m_KindIndex)
		{
		case 0:
			animalColor = "r";
			break;
		case 1:
			animalColor = "g";
			break;
		case 2:
			animalColor = "y";
			break;
		case 3:
			animalColor = "p";
			break;
		}

		// Stored so that ShowEmoLine can tell when damage is showing.
		m_Mode = mode;

		string modeName = "1";

		switch(m_Mode)
		{
		case Mode.NORMAL:
			modeName = "1";
			break;
		case Mode.DAMAGE:
			modeName = "3";
			break;
		}

		// Example: kind 2 in DAMAGE gives "battle_own_neko_y_3".
		string spriteName = "battle_own_neko_" + animalColor + "_" + modeName;
		// The frame is looked up by name in the sprite's current atlas.
		m_Sprite.SetSprite(m_Sprite.atlas, m_Sprite.atlas.GetIndexByName(spriteName), false);
	}

}

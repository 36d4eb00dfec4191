/*
 * Shows short floating text messages using a fixed set of child text sprites named msg. Awake
 * collects and hides them, Reset copies them into a free list, Play takes one from the front, and
 * the animation coroutine returns it to the back once it has risen and faded. When every sprite is
 * in use, Play drops the message.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AvatarPopup : MonoBehaviour {

	private Transform m_CacheTrans;
	private List<exSpriteFont> m_MsgSpriteList = new List<exSpriteFont>();
	private List<exSpriteFont> m_MsgSpriteStack = new List<exSpriteFont>();
	
	void Awake()
	{
		m_CacheTrans = transform;
		// Only direct children named msg that carry an exSpriteFont are used; others are skipped.
		foreach(Transform child in m_CacheTrans)
		{
			if(child.name!="msg")
			{
				continue;
			}
			exSpriteFont spriteFont = child.GetComponent<exSpriteFont>();
			if(spriteFont == null)
			{
				continue;
			}
			spriteFont.gameObject.SetActive(false);
			m_MsgSpriteList.Add(spriteFont);
		}
	}


	/// <summary>
	/// Play shows nothing until Reset has filled the stack. Running popups are stopped, so that none
	/// returns its sprite to the new stack a second time.
	/// </summary>
	public void Reset()
	{
		StopAllCoroutines();
		// A fresh copy, so taking sprites never removes them from the master list.
		m_MsgSpriteStack = new List<exSpriteFont>(m_MsgSpriteList);
	}
	public void Play(string message)
	{
		exSpriteFont spriteFont = PopSprite();
		if(spriteFont == null)
		{
			return;
		}
		spriteFont.text = message;
		StartCoroutine("IE_PlayAnim" ,spriteFont);
	}
	private IEnumerator IE_PlayAnim(exSpriteFont sprite)
	{
		Transform trans = sprite.transform;
		// Alpha goes from 1 to 0 while the top color's RGB is kept; the bottom color is
		// overwritten with the same values.
		Color fromColor = new Color(sprite.topColor.r,sprite.topColor.g,sprite.topColor.b,1f);
		Color toColor = new Color(sprite.topColor.r,sprite.topColor.g,sprite.topColor.b,0f);
		trans.localPosition = Vector3.zero;
		trans.localScale = Vector3.one;
		sprite.topColor = sprite.botColor = fromColor;
		int seq = 0;
		sprite.gameObject.SetActive(true);
		// Tweens still running on the sprite are stopped before new ones start.
		iTween.Stop(sprite.gameObject);
		iTween.MoveTo(sprite.gameObject , iTween.Hash(
			"position" , Vector3.up*25f,
			"time" , 1f ,
			"islocal" , true,
			"oncomplete",(System.Action<Vector3>)(vec=>{seq ++;})
		));
		iTween.ValueTo(sprite.gameObject , iTween.Hash(
			"from" , fromColor,
			"to" , toColor ,
			"time" , 1f ,
			"onupdate" ,(System.Action<Color>)(c=>{
				sprite.botColor  =c;
				sprite.topColor = c;
			}),
			"oncomplete",(System.Action<Color>)(c=>{seq ++;})
		));
		// Both tweens last one second; seq reaches 2 only after both have completed, and only then
		// is the sprite freed.
		while(true)
		{
			if(seq>=2)
			{
				sprite.gameObject.SetActive(false);
				PushSprite(sprite);
				break;
			}
			yield return null;

		}
	}

	/// <summary>
	/// Taking from the front while PushSprite appends to the back reuses free sprites first-in
	/// first-out.
	/// </summary>
	private exSpriteFont PopSprite()
	{
		if(m_MsgSpriteStack.Count>0)
		{
			exSpriteFont returnSp = m_MsgSpriteStack[0];
			m_MsgSpriteStack.RemoveAt(0);
			return returnSp;
		}
		return null;
	}
	private void PushSprite(exSpriteFont sp)
	{
		m_MsgSpriteStack.Add(sp);
	}
}

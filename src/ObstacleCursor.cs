/*
 * Makes the attached exSprite pulse by tweening a value between 0 and 1 and back, scaling the
 * sprite on every update.
 */
using System;
using UnityEngine;

public class ObstacleCursor : MonoBehaviour
{
	public Color C1 = new Color( 0.9f, 0.3f, 0.3f, 0.8f );
	public Color C2 = new Color( 0.9f, 0.5f, 0.3f, 0.8f );

	// ここから下プラットフォーム固有処理
	private void Start ()
	{
		exSprite	sprite = GetComponent<exSprite> ();

		iTween.ValueTo (gameObject, iTween.Hash (
			"from",			0.0f,
			"to",			1.0f,
			"time",			0.5f,
			"looptype",		iTween.LoopType.pingPong,
			
			"onupdate",		(System.Action<float>)((float v) =>
			                                       {
				// v runs from 0 to 1 over 0.5 s and back, so the scale moves between 0.5 (v 0) and
				// 0.6 (v 1).
				sprite.scale		= Vector3.one * ( 1.0f + 0.2f * v ) * 0.5f; 
			} ))
		);
	}
	
	private void Update ()
	{

	}
}

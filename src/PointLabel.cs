/*
 * Shows a label only while its animation plays: SetText shows the text in white and restarts the
 * animation, and Update hides the label once the animation stops.
 */
using UnityEngine;

public class PointLabel : MonoBehaviour {

	public exSpriteFont 	m_Label;	// ラベル

	void Awake()
	{
		m_Label		= gameObject.GetComponent<exSpriteFont>();
		if(m_Label == null)
		{
			Debug.Log(name);
		}

		SetText(string.Empty);
		m_Label.enabled = false;
	}

	void Start() {
	}

	void Update()
	{
		if(animation.isPlaying)
		{
			return;
		}

		m_Label.enabled = false;
	}

	// テキスト設定
	public void SetText(string iText) {
		
		// Fetches the label here if it is not set yet, and does nothing if there is none.
		if(m_Label == null) {
			m_Label = gameObject.GetComponent<exSpriteFont>();
			if(m_Label == null) {
				return;
			}
		}

		m_Label.enabled		= true;	// 表示
		m_Label.text		= iText;
		m_Label.topColor	= Color.white;
		m_Label.botColor	= Color.white;

		animation.Play();
	}
}

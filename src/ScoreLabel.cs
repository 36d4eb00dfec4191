/*
 * Singleton label that writes an integer score as text; if no font is set in the editor, Start
 * looks for a child named "ScoreText".
 */
using UnityEngine;

public class ScoreLabel : Singleton<ScoreLabel>
{
	public exSpriteFont m_ScoreText = null;
	
	void Start()
	{
		// Editorで設定していない場合、子オブジェクトを検索.
		if( m_ScoreText == null )
		{
			// 自機の子から名前でオブジェクトを探す.
			Transform tScoreText = transform.FindChild("ScoreText");
			if (tScoreText != null)
			{
				m_ScoreText = tScoreText.GetComponent<exSpriteFont>();
			}
		}
	}
	
	public void SetScore( int iScore )
	{
		m_ScoreText.text = iScore.ToString();
	}
}

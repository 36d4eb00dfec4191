/*
 * Fills in and shows the multiplayer result panel for a win or a loss, and plays a bouncing cat
 * animation on a win. Awake records the win cat's layout position and scale as a rest pose.
 * SetVisible reads GameController.IsWinner, turns on the matching panel, writes the saved win/loss
 * totals and the battle scores into slot 0 (win) or slot 1 (lose) of the label arrays, and picks
 * the cat sprite from the saved avatar index. SetVisible hides both cats on a win, so the win cat
 * appears only when PlayNekoWinAnim runs.
 */
using UnityEngine;

/// <summary>
/// MultiResult用のステータスパネル
/// </summary>
public class StatusPanel : MonoBehaviour
{
	/// <summary>
	/// StatusPanel Properties
	/// </summary>
	public UIPanel PanelWin { get { return m_PanelWin; } }
	public UIPanel PanelLose { get { return m_PanelLose; } }

	/// <summary>
	/// UIPanel
	/// </summary>
	[SerializeField]
	private UIPanel m_PanelWin;
	[SerializeField]
	private UIPanel m_PanelLose;

	/// <summary>
	/// Win/Lose Neco
	/// </summary>
	[SerializeField]
	private GameObject m_NekoWin;
	/// <summary>
	/// Rest pose captured once in Awake; each win animation starts from it and scales back to it.
	/// </summary>
	private Vector3 m_NekoWinPosition;
	private Vector3 m_NekoWinScale;
	[SerializeField]
	private GameObject m_NekoLose;

	/// <summary>
	/// ラベル
	/// </summary>
	[SerializeField]
	private UILabel[]	m_PlayerScoreLabels;
	[SerializeField]
	private UILabel[]	m_RivalScoreLabels;
	[SerializeField]
	private UILabel[]	m_WinNumLabels;
	[SerializeField]
	private UILabel[]	m_LoseNumLabels;
	[SerializeField]
	private UILabel[]	m_WinNumLabelUnits;
	[SerializeField]
	private UILabel[]	m_LoseNumLabelUnits;

	private void Awake()
	{
		// デフォルト座標を記憶
		m_NekoWinPosition = m_NekoWin.transform.localPosition;
		// This must run before any PlayNekoWinAnim call, or the cached pose stays zero and the cat
		// would be moved to the origin at zero scale.
		m_NekoWinScale = m_NekoWin.transform.localScale;
	}

	public void SetVisible()
	{
		// Maps avatarIndex to a sprite letter: 0 gives "c" and 3 gives "a". An index outside 0..3
		// leaves the sprite's current name unchanged.
		string[] imgIndexs = { "c", "d", "e", "a" };
		
		UISprite sprite = null;
		if(GameController.IsWinner)
		{
			NGUITools.SetActive(m_PanelWin.gameObject, true);
			NGUITools.SetActive(m_PanelLose.gameObject, false);
			NGUITools.SetActive(m_NekoWin, false);
			NGUITools.SetActive(m_NekoLose, false);
			
			m_WinNumLabels[0].text = CustomSaveData.save_field.multiWin.ToString();
			m_LoseNumLabels[0].text = CustomSaveData.save_field.multiLose.ToString();
			
			m_PlayerScoreLabels[0].text = Singleton<BattleManager>.GetInstance().PlayerResultScore.ToString();
			m_RivalScoreLabels[0].text = Singleton<BattleManager>.GetInstance().RivalResultScore.ToString();
			
			// Singular unit text is set only when a count is exactly 1. Other counts keep whatever
			// text the label already holds.
			if(CustomSaveData.save_field.multiWin == 1)
			{
				m_WinNumLabelUnits[0].text = "Win";
			}
			if(CustomSaveData.save_field.multiLose == 1)
			{
				m_LoseNumLabelUnits[0].text = "Loss";
			}
			sprite = m_NekoWin.GetComponent<UISprite>();
			if(sprite != null && CustomSaveData.save_field.avatarIndex >= 0 && CustomSaveData.save_field.avatarIndex < imgIndexs.Length)
			{
				sprite.spriteName = "resuilt_cat_win_" + imgIndexs[CustomSaveData.save_field.avatarIndex] + "_00";
			}
		}
		else
		{
			NGUITools.SetActive(m_PanelWin.gameObject, false);
			NGUITools.SetActive(m_PanelLose.gameObject, true);
			NGUITools.SetActive(m_NekoWin, false);
			NGUITools.SetActive(m_NekoLose, true);

			// The lose branch uses index 1, so the score and count label arrays need at least two
			// entries.
			m_WinNumLabels[1].text = CustomSaveData.save_field.multiWin.ToString();
			m_LoseNumLabels[1].text = CustomSaveData.save_field.multiLose.ToString();

			m_PlayerScoreLabels[1].text = Singleton<BattleManager>.GetInstance().PlayerResultScore.ToString();
			m_RivalScoreLabels[1].text = Singleton<BattleManager>.GetInstance().RivalResultScore.ToString();
			sprite = m_NekoLose.GetComponent<UISprite>();
			if(sprite != null && CustomSaveData.save_field.avatarIndex >= 0 && CustomSaveData.save_field.avatarIndex < imgIndexs.Length)
			{
				sprite.spriteName = "resuilt_cat_lose_" + imgIndexs[CustomSaveData.save_field.avatarIndex] + "_00";
			}
		}
	}

	/// <summary>
	/// 勝利時のねこエフェクト
	/// </summary>
	public void PlayNekoWinAnim()
	{
		NGUITools.SetActive(m_NekoWin, true);

		// Resetting to the rest pose first means a replay starts from the same place even if an
		// earlier tween moved the cat.
		m_NekoWin.transform.localPosition = m_NekoWinPosition;
		m_NekoWin.transform.localScale = m_NekoWinScale;
		// Rises 220 local units in 0.4 s while growing to 1.2x in 0.3 s. It then shrinks back to
		// 1x in 0.1 s and chains into a squash loop (x 0.97, y 1.03, 0.4 s each way).
		iTween.MoveTo(m_NekoWin, iTween.Hash("position", m_NekoWinPosition + Vector3.up * 220, "time", 0.4f, "islocal", true, "easetype", iTween.EaseType.easeOutBack));
		iTween.ScaleTo(m_NekoWin, iTween.Hash(
			"scale", m_NekoWinScale * 1.2f, 
			"time", 0.3f, 
			"easetype", iTween.EaseType.easeOutQuad,
			"oncomplete", (System.Action<Vector3>)((v) =>
			{
				iTween.ScaleTo(m_NekoWin, iTween.Hash(
					"scale", m_NekoWinScale,
					"time", 0.1f,
					"easetype", iTween.EaseType.easeInQuad,
					"oncomplete", (System.Action<Vector3>)((v2) =>
					{
						// The ping-pong loop never completes on its own.
						iTween.ScaleTo(m_NekoWin, iTween.Hash(
							"x", m_NekoWinScale.x * 0.97f,
							"y", m_NekoWinScale.y * 1.03f,
							"time", 0.4f,
							"looptype", iTween.LoopType.pingPong,
							"easetype", iTween.EaseType.easeInOutQuad));
					})));
			})));
	}

}

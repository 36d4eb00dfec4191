/*
 * Runs the versus screen before a multiplayer match. SetPlayersStatus writes each side's avatar,
 * name, record and badge into index 0 (player) and index 1 (rival) of the arrays. OnEnter fades
 * in, stops the menu music and starts the slide-in coroutine, which plays a sound and then fades
 * into the game state. Update spins the line graphic every frame.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// マルチ対戦前状態画面の制御
/// </summary>
public class UIMultiStart : UIController
{
	/// <summary>
	/// パネル
	/// </summary>
	[SerializeField]
	private GameObject[] m_UserPanels;
	/// <summary>
	/// 名前
	/// </summary>
	[SerializeField]
	private UILabel[] m_UserNames;
	/// <summary>
	/// 勝利数
	/// </summary>
	[SerializeField]
	private UILabel[] m_UserWinNums;
	/// <summary>
	/// 敗北数
	/// </summary>
	[SerializeField]
	private UILabel[] m_UserLoseNums;
	/// <summary>
	/// アバター画像
	/// </summary>
	[SerializeField]
	private UISprite[] m_UserAvatars;
	/// <summary>
	/// バッチ画像
	/// </summary>
	[SerializeField]
	private UISprite[] m_UserBadge;

	/// <summary>
	/// ライン画像(回転エフェクト用)
	/// </summary>
	[SerializeField]
	private Transform m_LineTrans;

	/// <summary>
	/// メニューを開く
	/// </summary>
	protected override void OnEnter()
	{
		App.UI.FadeIn(null, 1f);

		string bgmKey = App.GameControl.MenuBGM_Key;
		// The BGM stop is skipped when no menu music key is set.
		if(!string.IsNullOrEmpty(bgmKey))
		{
			App.Sound.StopBGM(bgmKey, 1f, SoundManager.SOUND_KIND.BGM_00);
		}

		StartCoroutine(PlayAnim());
	}

	/// <summary>
	/// 出現演出
	/// </summary>
	private IEnumerator PlayAnim()
	{
		// Player / Rival の順で登場
		for (int i = 0; i < 2; ++i)
		{
			GameObject panel = m_UserPanels[i];
			Vector3 toPosition = panel.transform.localPosition;
			// The player panel starts 600 units right of its layout spot and the rival 600 left.
			// Both tween back after a 0.5 s delay over 0.5 s, which the 1 s wait below covers.
			Vector3 fromPosition = toPosition + (i == 0 ? Vector3.right : Vector3.left) * 600f;
			panel.transform.localPosition = fromPosition;

			// アニメーションで移動
			iTween.MoveTo(panel, iTween.Hash(
				"position", toPosition,
				"delay", 0.5f,
				"time", 0.5f,
				"islocal", true,
				"easetype", iTween.EaseType.easeOutBack));
		}
		// アニメーション分待機
		yield return new WaitForSeconds(1);
		
		// エフェクト後にSE再生
		App.Sound.PlaySE("VERSUS", -1f,0f,false);

		// 表示時間分待機
		yield return new WaitForSeconds(3f);
		// After 1 s plus 3 s, the fade-out switches to the game state only if the app is still in
		// the multi-start state, so a state change made meanwhile is kept.
		App.UI.FadeOut(() =>
			{
				if(App.State.CurrentStateNo == ApplicationManager.STATE.MULTISTART)
				{
					App.State.Change(ApplicationManager.STATE.GAME);
				}
			}, 1f);
	}

	/// <summary>
	/// プレイヤーとライバルのステータプロフィと戦績を表示
	/// </summary>
	/// <param name="player">プレイヤー</param>
	/// <param name="rival">ライバル</param>
	public void SetPlayersStatus(PlayerModel player, PlayerModel rival)
	{
		GameObject winLabel = this.transform.FindChild("Panel Player/Label Record Win Unit").gameObject;
		GameObject loseLabel = this.transform.FindChild("Panel Player/Label Record Lose Unit").gameObject;
		
		// The index is clamped to 0..AvatarKindLength-1 and made 1-based. With a length of 4, -1
		// gives "avatar_1_on" and 7 gives "avatar_4_on".
		m_UserAvatars[0].spriteName = "avatar_" + (Mathf.Clamp(player.avatarIndex, 0, GameParameter.AvatarKindLength - 1) + 1) + "_on";
		m_UserNames[0].text			= player.player.name;
		m_UserWinNums[0].text		= player.win.ToString();
		m_UserLoseNums[0].text		= player.lose.ToString();
		// The badge sprite name is derived from the win and loss counts.
		m_UserBadge[0].spriteName	= App.GetBadge(player.win, player.lose);

		m_UserAvatars[1].spriteName = "avatar_" + (Mathf.Clamp(rival.avatarIndex, 0, GameParameter.AvatarKindLength - 1) + 1) + "_on";
		m_UserNames[1].text			= rival.player.name;
		m_UserWinNums[1].text		= rival.win.ToString();
		m_UserLoseNums[1].text		= rival.lose.ToString();
		m_UserBadge[1].spriteName	= App.GetBadge(rival.win, rival.lose);
	}

	/// <summary>
	/// Update
	/// </summary>
	private void Update()
	{
		// The rotation is scaled by frame time, so the spin speed does not depend on frame rate.
		m_LineTrans.RotateAroundLocal(Vector3.forward, 1f * Time.deltaTime);
	}
}

/*
 * Drives the multiplayer result screen. On entry it plays the battle panel animation, drops the
 * win or lose status panel in from above, slides the whole menu left, requests a review for every
 * market kind but one, and refreshes the map's unlocks. Awake binds three buttons by child path,
 * finds the rank panel and map locator, shows one share button only when a given app package is
 * installed, and creates the map prefab under the locator. PlayAnim chains the steps as
 * coroutines. Each step waits for an iTween completion callback before the next begins.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// MultiResult用のリザルトメニュー
/// </summary>
public class UIMultiResult : UIRetryMenuBase
{
	/// <summary>
	/// アニメーションクリップ
	/// </summary>
	[SerializeField]
	public AnimationClip m_ReultAnim;

	/// <summary>
	/// Instantiated once in Awake under the map locator. Its UIMap component is what PlayAnim
	/// updates at the end.
	/// </summary>
	[SerializeField]
	private GameObject m_PanelMapPrefab;

	/// <summary>
	/// StatusPanel
	/// </summary>
	[SerializeField]
	private StatusPanel m_StatusPanel;
	/// <summary>
	/// BattleStatusPanel
	/// </summary>
	[SerializeField]
	private BattlePanel m_BattlePanel;
	private GameObject m_PanelRank;

	private GameObject m_MapPanelLocator;
	private UIMap m_Map;

	private Transform m_CacheTrans;
	/// <summary>
	/// Captured in Awake and restored in OnEnter, which undoes the leftward slide from IE_Translate
	/// when the menu is shown again.
	/// </summary>
	private Vector3 m_InitPosition;

	/// <summary>
	/// ボタンとハンドラのマッピングデータ
	/// </summary>
	private ButtonCallbackInfo[] m_ButtonInfo = new ButtonCallbackInfo[]
	{
		new ButtonCallbackInfo("Panel Map/Panel Background/Button SNS", "OnPushSNS"),
		new ButtonCallbackInfo("Panel Map/Panel Rank/Button Title", "OnPushReturnTitle"),
		new ButtonCallbackInfo("Panel Map/Panel Rank/Button Multi", "OnPushRetryMulti"),
	};

	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		m_CacheTrans = this.transform;
		m_InitPosition = m_CacheTrans.localPosition;
		
		// ボタンハンドラ定義
		int cnt = m_ButtonInfo.GetLength(0);
		for (int i = 0; i < cnt; ++i)
		{
			// Passed by ref, so whatever the call writes to the element is stored back in the
			// array.
			this.AttachEventToButtonMessage(ref m_ButtonInfo[i]);
		}

		// RetryパネルGameObject取得
		Transform find = m_CacheTrans.FindChild("Panel Map/Panel Rank");
		if( null != find )
		{
			m_PanelRank = find.gameObject;
		}

		Transform findLocator = m_CacheTrans.FindChild("Panel Map/MapPanel Locator");
		if( null != findLocator )
		{
			m_MapPanelLocator = findLocator.gameObject;
		}

		//LINEの採用
		Transform lineBtnTrans = base.transform.FindChild("Panel Map/Panel Rank/Button Line");
		if(lineBtnTrans != null)
		{
			// The button is active only when the native package check reports that a specific app
			// is installed. Otherwise it is deactivated.
			NGUITools.SetActive(lineBtnTrans.gameObject, Native.checkInstallPackage("jp.naver.line.android"));
		}

		if(null != m_MapPanelLocator)
		{
			// m_Map is assigned only when the locator exists and the child is created.
			GameObject panel = NGUITools.AddChild(m_MapPanelLocator, m_PanelMapPrefab);
			if(panel != null)
			{
				NGUITools.SetActive(panel, true);
				
				m_Map = panel.GetComponent<UIMap>();
			}
		}
	}

	/// <summary>
	/// メニュー表示イベントハンドラ
	/// </summary>
	protected override void OnEnter()
	{
		// パネルの位置を初期化
		m_CacheTrans.localPosition = m_InitPosition;
		// アニメ開始
		StartCoroutine(PlayAnim());
	}

	/// <summary>
	/// 対戦者の種類を設定
	/// </summary>
	public void SetKind(PlayerModel player, PlayerModel rival)
	{
		m_BattlePanel.SetKind(player, rival);
	}

	// リザルトのアニメーション
	private IEnumerator PlayAnim()
	{
		yield return new WaitForEndOfFrame();

		// 戦績に切り替え
		NGUITools.SetActive(m_StatusPanel.gameObject, false);
		NGUITools.SetActive(m_BattlePanel.gameObject, true);
		// Waits for the battle panel's own animation coroutine. The status panel stays hidden
		// meanwhile and is swapped back afterwards.
		yield return StartCoroutine(m_BattlePanel.IE_PlayAnim(null));
		
		// 戦績表示終わったら元に戻す
		NGUITools.SetActive(m_StatusPanel.gameObject, true);
		NGUITools.SetActive(m_BattlePanel.gameObject, false);

		yield return StartCoroutine(IE_ResultPanel());
		yield return StartCoroutine(IE_Translate());
		// The review request comes only after the slide has finished.
		if(GameControllerBase.GetMarketKind() != GameControllerBase.MARKET.AMAZON){
			GameController.GetInstance().Review();
		}
		// The last step of the sequence: the map's unlocks are refreshed once all panel animations
		// are done.
		m_Map.UpdateUnlock(true, true);		
	}

	/// <summary>
	/// ResultPanelの読み込み
	/// </summary>
	/// <returns></returns>
	private IEnumerator IE_ResultPanel()
	{
		// Chosen with the same IsWinner flag that SetVisible reads, so the panel that drops is the
		// one SetVisible turns on.
		GameObject panel = GameController.IsWinner ? m_StatusPanel.PanelWin.gameObject : m_StatusPanel.PanelLose.gameObject;
		// 値を更新
		m_StatusPanel.SetVisible();
		// 座標を調整して表示
		Vector3 pos = panel.transform.localPosition;
		// Starts 800 units up and bounces to the local origin over 2 s. The loop below checks the
		// completion flag at each frame end.
		pos.y = 800;
		panel.transform.localPosition = pos;
		// 判定用フラグ
		bool isComplete = false;
		// 上から降ってくる
		iTween.MoveTo(panel, iTween.Hash("position", Vector3.zero, "time", 2.0f, "islocal", true, "easetype", iTween.EaseType.easeOutBounce,
			"oncomplete", (System.Action<Vector3>)((v) =>
		{
			// 終了のフラグを立てる
			isComplete = true;
		})));
		// アニメ終了を待つ
		while (!isComplete) { yield return new WaitForEndOfFrame(); }

		// 必要なら勝利ネコアニメを表示
		if (GameController.IsWinner)
		{
			// The win cat animation starts only after the panel has landed.
			m_StatusPanel.PlayNekoWinAnim();
		}
		
		// ウェイト
		yield return new WaitForSeconds(3f);
	}

	/// <summary>
	/// パネルを左地点に移動
	/// </summary>
	/// <returns>The translate.</returns>
	private IEnumerator IE_Translate()
	{
		// Slides the whole menu to x = -580 locally in 0.5 s. The completion callback bumps seq,
		// and the loop yields every frame until that happens.
		Vector3 toPosition = Vector3.left * 580;
		int seq = 0;
		iTween.MoveTo(gameObject, iTween.Hash("position", toPosition, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.linear,
			"oncomplete", (System.Action<Vector3>)((v) =>
			{
				++seq;
			})));
		while(true)
		{
			if(seq>0)
			{
				break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// /SNSボタン押下SNSリザルトのパネルをアクティブへ。
	/// </summary>
	private void OnPushSNS()
	{
		// ResultMode is set before Open so the SNS menu opens in its result variant.
		App.UI.SNSMenu.ResultMode = true;
		App.UI.SNSMenu.Open();
	}

	/// <summary>
	/// メニュー表示中フラグオフ
	/// </summary>
	public override void Close()
	{
		base.Close();
	}

	/// <summary>
	/// Exitボタン押下ハンドラ
	/// </summary>
	protected override void OnPushReturnTitle()
	{
		base.OnPushReturnTitle();
	}

	/// <summary>
	/// Retryボタン押下ハンドラ
	/// </summary>
	protected override void OnPushRetry()
	{
		base.OnPushRetry();
	}

	/// <summary>
	/// MultiReaytボタン押下ハンドラ
	/// </summary>
	protected void OnPushRetryMulti()
	{
		// ButtonLock is cleared only inside the fade-out callback, after the state has changed to
		// matching.
		this.OnButtonPush(delegate
			{
				// The two messages bracket the 1 s fade: one before it starts and one after it
				// ends, just before the state switch.
				App.GameControl.SendMessage("OnRequestRetryMultiFadeStart");
				
				App.UI.FadeOut(delegate
					{
						App.GameControl.SendMessage("OnCompleteRetryMultiFadeOut");
						App.State.Change(ApplicationManager.STATE.MATCHING);
						ButtonLock = false;
					},1.0f);
			});
	}
}

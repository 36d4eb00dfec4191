using UnityEngine;

/// <summary>
/// アプリ内ゲーム進行状態
/// </summary>
public class AppStateGame : State<ApplicationManager>
{
    // GameUIManager
    private GameUIManager m_GameUIManager;

    /// <summary>
    /// State enter
    /// </summary>
    public override void OnEnter()
	{
		// 全体の設定処理
		App.GameControl.SendMessage("OnCompleteGameStartFadeOut");

		// メニューのフェードアウトと本編へのフェードインを行う
		// ゲーム画面
		App.UI.FadeIn(OnCompleteGameStartFadeIn, 1f);

        // ボタンコンポーネントを取得
        if (GameController.GetInstance().m_ButtonTargetObject != null)
        {
            // Update's Escape-to-pause calls this component when not in multiplayer. It is fetched
            // only when the button target object exists.
            m_GameUIManager = GameController.GetInstance().m_ButtonTargetObject.GetComponent<GameUIManager>();
        }
    }

	/// <summary>
	/// Completed Game Start FadeIn
	/// </summary>
	void OnCompleteGameStartFadeIn()
	{
		// 全体の設定処理
		App.GameControl.SendMessage("OnCompleteGameStartFadeIn");
	}

	/// <summary>
	/// State exit
	/// </summary>
	public override void OnExit()
	{
    }

    // 更新処理
    void Update()
    {
        // マルチでない場合
        if (!GameController.GetInstance().m_IsMultiPlayer)
        {
            // ESCキー押下
            if (Input.GetKeyUp(KeyCode.Escape) && m_GameUIManager != null)
            {
                // ポーズ
                m_GameUIManager.Pause();
            }
        }
    }
}

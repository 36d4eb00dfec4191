/*
 * Runs one play session of the puzzle game. Awake registers the scene's instance as the static
 * instance, and every static property below reads or writes through it. The base class's fade
 * callbacks move the session through start, retry and title. Fade-out callbacks show or hide the
 * game panel and tear play down with SetEnableGame(false). Fade-in callbacks either enable play at
 * once with SetEnableGame(true) or generate panels and hand over to the ready sequence. The
 * remaining overrides build share texts and ranking values from the saved multiplayer win count or
 * the current score.
 */
using System;
using UnityEngine;

public class GameController : GameControllerBase
{
	public Camera			m_GameUICamera;
	public GameObject		m_ButtonTargetObject;
	public GameObject		m_PanelGame;
	/// <summary>
	/// Set to true in Awake; while true, the fade-in callbacks run the ready sequence instead of
	/// calling SetEnableGame(true) directly.
	/// </summary>
	public bool				m_EnableReady;
	public bool				m_EnableOver;
	/// <summary>
	/// Reset to 0 in Awake and incremented by every SetEnableGame(true), so a retry counts as
	/// another play.
	/// </summary>
	public int				m_PlayCount;
	/// <summary>
	/// May be left null; when set, SetEnableGame puts its scale back to 0.9 on every call.
	/// </summary>
	public Transform		m_PauseButton;
	public bool				m_IsMultiPlayer;
	public bool				m_IsWinner;
	/// <summary>
	/// Guard for the one-time Facebook link setup in Update; once true, that setup is skipped.
	/// </summary>
	public bool				m_IsFaceBook;

	private static GameController	m_Instance;
	/// <summary>
	/// Static, so it is shared by every GameController; Awake sets it back to false.
	/// </summary>
	private static bool				m_EnableGame;

	public	GameController()	{	}

	////////////////////////////////////////////////////
	//	GetInstance
	////////////////////////////////////////////////////
	public static GameController GetInstance()
	{
		// Returns null until Awake has run, and each static property below dereferences this
		// result, so none of them may be used earlier.
		return( m_Instance );
	}

	////////////////////////////////////////////////////
	//	EnableGame
	////////////////////////////////////////////////////
	public static bool IsEnableGame
	{
		get	{ return( m_EnableGame ); }
	}

	////////////////////////////////////////////////////
	//	ButtonTargetObject
	////////////////////////////////////////////////////
	public static GameObject ButtonTargetObject
	{
		get	{ return( GetInstance().m_ButtonTargetObject );	}
	}

	////////////////////////////////////////////////////
	//	PlayCount
	////////////////////////////////////////////////////
	public static int PlayCount
	{
		// Reads and writes the field on the registered instance, not on the object the caller
		// holds.
		get	{ return( GetInstance().m_PlayCount ); }
		set	{ GetInstance().m_PlayCount = value; }
	}

	////////////////////////////////////////////////////
	//	IsMultiPlayer
	////////////////////////////////////////////////////
	public static bool IsMultiPlayer
	{
		get	{ return( GetInstance().m_IsMultiPlayer ); }
		set	{ GetInstance().m_IsMultiPlayer = value; }
	}

	////////////////////////////////////////////////////
	//	IsWinner
	////////////////////////////////////////////////////
	public static bool IsWinner
	{
		get	{ return( GetInstance().m_IsWinner ); }
		set	{ GetInstance().m_IsWinner = value; }
	}
	////////////////////////////////////////////////////
	//	Awake
	////////////////////////////////////////////////////
	private void Awake()
	{
		// Must come before the PlayCount assignment below, because that setter goes through
		// GetInstance().
		m_Instance = this;

		BaseInstance = m_Instance;
		m_EnableGame = false;
		PlayCount = 0;

		m_EnableReady = true;
		m_EnableOver = true;

		// Both stores are loaded here, before CheckHighScore, Review or the share-text builders
		// read CustomSaveData.save_field.
		SaveData.Load();
		CustomSaveData.Load();
	}

	////////////////////////////////////////////////////
	//	OnApplicationQuit
	////////////////////////////////////////////////////
	private void OnApplicationQuit()
	{
		Native.ProcessKillCommit();
	}

	////////////////////////////////////////////////////
	//	Start
	////////////////////////////////////////////////////
	private void Start ()
	{
		// The game panel stays hidden until OnCompleteGameStartFadeOut activates it.
		m_PanelGame.SetActive( false );
	}

	// スコアチェック
		public			bool	CheckHighScore()

	{
		bool tResult = false;

		// The comparison is strict, so a tie is not a new high score: a score of 1200 against a
		// saved 1200 returns false.
		if( 
			(Player.GetScore() > CustomSaveData.save_field.highScore) 
			)
		{
			tResult = true;
		}
		
		return( tResult );
	}

	////////////////////////////////////////////////////
	//	Review
	//  やめてくれ、の気持ちを込めて
	////////////////////////////////////////////////////
	public void Review()
	{
		// Runs at most once, because reviewFlag is set right after the review call. It also needs
		// at least one saved multiplayer win: multiWin 0 does nothing, while 1 with the flag clear
		// triggers it.
		if( !CustomSaveData.save_field.reviewFlag && CustomSaveData.save_field.multiWin >= 1 )
		{
			Native.goReview();
			CustomSaveData.save_field.reviewFlag = true;
		}
	}


	////////////////////////////////////////////////////
	//	SetEnableGame
	////////////////////////////////////////////////////
	public	void	SetEnableGame( bool iEnable )
	{
		// 有効にする
		if( iEnable )
		{
			// パズルジェネレータを有効化
			PuzzleGenerator.GetInstance().gameObject.SetActive( true );

			// プレイヤー情報のリセット
			Player.GetInstance().Reset();

			// 上昇率のリセット
			RateManager.GetInstance().Reset();

			// 制限時間の設定
			TimeManager.GetInstance().GameStart();
			
			// The battle manager is started only in multiplayer, but the disable branch resets it
			// in both modes.
			if( IsMultiPlayer )
			{
				BattleManager.GetInstance().GameStart();
			}

			// プレイ回数を記録
			PlayCount++;
		} 
		// 無効にする
		else
		{
			// パズルジェネレータの初期化
			PuzzleGenerator.GetInstance().ClearPuzzleList();

			// プレイヤー情報のリセット
			Player.GetInstance().Reset();

			// 上昇率のリセット
			RateManager.GetInstance().Reset();

			// タイマーのリセット
			TimeManager.GetInstance().Reset();
			
			// マルチプレイのリセット
			BattleManager.GetInstance().Reset();
			
			// Only the disable branch resets the ready sequence; the fade-in callbacks emit it
			// again.
			ReadyController.GetInstance().Reset();
		}
		
		// 0.9 is the same scale GameUIManager gives the pause button when it is pressed, so each
		// enable or disable restores that look.
		if( m_PauseButton != null )
		{
			m_PauseButton.localScale = new Vector3( 0.9f, 0.9f, 1.0f );
		}
		
		// The static flag changes only after every manager has been started or reset, so
		// IsEnableGame reports the new state once that work is done.
		m_EnableGame = iEnable;
	}

	////////////////////////////////////////////////////
	//	OnCompleteGameStartFadeOut
	//  ゲームスタート
	////////////////////////////////////////////////////
	protected override void OnCompleteGameStartFadeOut()
	{
		// パネルの有効化
		m_PanelGame.SetActive( true );
		
		// The layout is picked from IsMultiPlayer, so that flag must be set before the start
		// fade-out finishes.
		GameUILayout.GetInstance().SetLayout( IsMultiPlayer ? GameUILayout.MODE.MULTI : GameUILayout.MODE.SINGLE );

		// パズルジェネレータの生成・配置はフェードインが完了してから行う
		PuzzleGenerator.GetInstance().gameObject.SetActive( false );
		// マルチプレイ
		if( IsMultiPlayer )
		{
			// In multiplayer the battle manager is readied here; its GameStart call comes later,
			// in SetEnableGame(true).
			BattleManager.GetInstance().GameReady();
		}

		// 未使用アセットの解放
		Resources.UnloadUnusedAssets();
	}

	////////////////////////////////////////////////////
	//	OnCompleteGameStartFadeIn
	////////////////////////////////////////////////////
	protected override void OnCompleteGameStartFadeIn()
	{
		// 準備要素を有効化
		if( !m_EnableReady )
		{
			// パズルジェネレータを有効化
			SetEnableGame( true );
		}
		else
		{
			// シングルプレイ
			if( IsMultiPlayer ){
			}else{
				// Only single play generates panels here; in multiplayer this branch does nothing
				// before the ready sequence is emitted.
				PuzzleGenerator.GetInstance().GenerateAll();
			}

			// 準備開始
			ReadyController.GetInstance().Emit();
		}
		
		// Forces a collection after the fade-in, following the asset unload done at fade-out.
		System.GC.Collect();
	}

	////////////////////////////////////////////////////
	//	OnRequestRetryFadeStart
	////////////////////////////////////////////////////
	protected override void OnRequestRetryFadeStart()
	{
		
	}

	////////////////////////////////////////////////////
	//	OnCompleteRetryFadeOut
	//  リトライ
	////////////////////////////////////////////////////
	protected	override	void	OnCompleteRetryFadeOut()
	{
		//トータルプレイ回数をゲームを中断したにカウントするためSetEnableをfalseへ
		SetEnableGame( false );
		
		App.Sound.StopBGM( string.Empty, 1.0f, SoundManager.SOUND_KIND.BGM_00 );
		// Tears down the session and stops the BGM_00 track before the retry fade-in rebuilds the
		// panels.
		System.GC.Collect();
	}
	
	////////////////////////////////////////////////////
	//	OnCompleteRetryFadeIn
	////////////////////////////////////////////////////
	protected	override	void	OnCompleteRetryFadeIn()
	{
		// 準備要素を有効化
		if( !m_EnableReady )
		{
			// パズルジェネレータを有効化
			SetEnableGame( true );
		}
		else
		{
			// パズルパネルの再生成
			PuzzleGenerator.GetInstance().GenerateAll();

			// パズルジェネレータを無効化
			PuzzleGenerator.GetInstance().gameObject.SetActive( false );

			// 準備開始
			ReadyController.GetInstance().Emit();
		}
	}

	////////////////////////////////////////////////////
	//	OnRequestTitleFadeStart
	////////////////////////////////////////////////////
	protected	override	void	OnRequestTitleFadeStart()
	{
		
	}

	////////////////////////////////////////////////////
	//	OnCompleteTitleFadeOut
	//  タイトルへ
	////////////////////////////////////////////////////
	protected	override	void	OnCompleteTitleFadeOut()
	{
		//トータルプレイ回数をゲームを中断したにカウントするためSetEnableをfalseへ
		SetEnableGame( false );

		// パネルの無効化
		m_PanelGame.SetActive( false );

		// Unlike retry, the title path also hides the game panel, so a later start must show it
		// again in OnCompleteGameStartFadeOut.
		App.Sound.StopBGM( string.Empty, 1.0f, SoundManager.SOUND_KIND.BGM_00 );
	}


	////////////////////////////////////////////////////
	//	OnRequestRetryMultiFadeStart
	////////////////////////////////////////////////////
	protected	void	OnRequestRetryMultiFadeStart()
	{
		
	}

	////////////////////////////////////////////////////
	//	OnCompleteRetryMultiFadeOut
	//  リトライ
	////////////////////////////////////////////////////
	protected	void	OnCompleteRetryMultiFadeOut()
	{
		//トータルプレイ回数をゲームを中断したにカウントするためSetEnableをfalseへ
		SetEnableGame( false );
		
		// パネルの無効化
		m_PanelGame.SetActive( false );

		// These multiplayer retry handlers are not overrides, so the base class's virtual calls do
		// not reach them. Besides tearing down like the other fade-outs, this one finalizes the
		// WebSocket manager.
		WebSocketManager.I.Finalize();
		
		App.Sound.StopBGM( string.Empty, 1.0f, SoundManager.SOUND_KIND.BGM_00 );
	}


	////////////////////////////////////////////////////
	//	OnRequestClosePauseMenu
	////////////////////////////////////////////////////
	protected	override	void	OnRequestClosePauseMenu()
	{
		// Closing the pause menu calls the same TimeManager.OnPause that the pause button uses.
		TimeManager.GetInstance().OnPause();
	}

	////////////////////////////////////////////////////
	//	OnRequestEncordRankingSendData
	//  今回の試合のスコアをランキング用に加工して反映
	////////////////////////////////////////////////////
	protected	override	int	OnRequestEncordRankingSendData()
	{
		// Ranking uploads send the saved multiplayer win count, not the single-play score.
		return( CustomSaveData.save_field.multiWin );
	}

	////////////////////////////////////////////////////
	//	OnRequestDecordRankingRecieveData
	//  受け取ったランキング情報を加工して反映
	////////////////////////////////////////////////////
	protected	override	string	OnRequestDecordRankingRecieveData( int data )
	{
		// Turns the received integer into its decimal text, for example 12 becomes "12".
		return( data + "" );
	}



	////////////////////////////////////////////////////
	//	OnRequestCreateTwitterMessage
	//  Twitter用文章作成リクエスト
	////////////////////////////////////////////////////
	protected	override	void	OnRequestCreateTwitterMessage()
	{
		// Built as title, URL message, line break, then hash tag.
		m_TwitterMessage = App.UI.GetGameMessage( Message.Game_msg.SNS_MSG_TITLE ) + App.UI.GetGameMessage( Message.Game_msg.ANDROID_URL ) + App.UI.GetCommonMessage( Message.Common_msg.BR ) + App.UI.GetGameMessage( Message.Game_msg.SNS_HASH_TAG );
	}

	////////////////////////////////////////////////////
	//	OnRequestCreateResultTwitterMessage
	//  Twitter用文章作成リクエスト
	////////////////////////////////////////////////////
	protected	override	void	OnRequestCreateResultTwitterMessage()
	{
		if( IsMultiPlayer ){
			// In multiplayer, "XXX" in the second fragment is replaced by the win count, followed
			// by the honor from GameParameter.GetHonor. For example, multiWin 7 inserts "7" and
			// the honor for 7 wins.
			m_TwitterMessage = App.UI.GetGameMessage( Message.Game_msg.SNS_MSG_MULTI_RESULT_00 ) + App.UI.GetGameMessage( Message.Game_msg.SNS_MSG_MULTI_RESULT_01 ).Replace( "XXX", CustomSaveData.save_field.multiWin.ToString() ) + GameParameter.GetInstance().GetHonor( CustomSaveData.save_field.multiWin ) + App.UI.GetGameMessage( Message.Game_msg.SNS_MSG_MULTI_RESULT_02 );
		}else{
			// Single play puts the current score in place of "XXX" and adds no honor.
			m_TwitterMessage = App.UI.GetGameMessage( Message.Game_msg.SNS_MSG_RESULT_00 ) + App.UI.GetGameMessage( Message.Game_msg.SNS_MSG_RESULT_01 ).Replace( "XXX", Player.GetScore().ToString()) + App.UI.GetGameMessage( Message.Game_msg.SNS_MSG_RESULT_02 );
		}
		// Both branches then get the URL message, a line break and the hash tag appended.
		m_TwitterMessage = m_TwitterMessage + App.UI.GetGameMessage( Message.Game_msg.ANDROID_URL ) + App.UI.GetCommonMessage( Message.Common_msg.BR ) + App.UI.GetGameMessage( Message.Game_msg.SNS_HASH_TAG );
	}

	////////////////////////////////////////////////////
	//	OnRequestCreateLineMessage
	//  Line用文章作成リクエスト
	////////////////////////////////////////////////////
	protected	override	void	OnRequestCreateLineMessage()
	{
		// Unlike the Twitter text, this one has no line break or hash tag.
		m_LineMessage = App.UI.GetGameMessage( Message.Game_msg.SNS_MSG_TITLE ) + App.UI.GetGameMessage( Message.Game_msg.ANDROID_URL );
	}

	////////////////////////////////////////////////////
	//	OnRequestCreateResultLineMessage
	//  Line用文章作成リクエスト
	////////////////////////////////////////////////////
	protected	override	void	OnRequestCreateResultLineMessage()
	{
		if( IsMultiPlayer ){
			m_LineMessage = App.UI.GetGameMessage( Message.Game_msg.SNS_MSG_MULTI_RESULT_00 ) + App.UI.GetGameMessage( Message.Game_msg.SNS_MSG_MULTI_RESULT_01 ).Replace( "XXX", CustomSaveData.save_field.multiWin.ToString() ) + GameParameter.GetInstance().GetHonor( CustomSaveData.save_field.multiWin ) + App.UI.GetGameMessage( Message.Game_msg.SNS_MSG_MULTI_RESULT_02 );
		}else{
			m_LineMessage = App.UI.GetGameMessage( Message.Game_msg.SNS_MSG_RESULT_00 ) + App.UI.GetGameMessage( Message.Game_msg.SNS_MSG_RESULT_01 ).Replace( "XXX", Player.GetScore().ToString()) + App.UI.GetGameMessage( Message.Game_msg.SNS_MSG_RESULT_02 );
		}
		// The Line result text gets only the URL message appended.
		m_LineMessage += App.UI.GetGameMessage( Message.Game_msg.ANDROID_URL );
	}

	////////////////////////////////////////////////////
	//	OnRequestCreateFacebookInfo
	////////////////////////////////////////////////////
	protected	override	void	OnRequestCreateFacebookInfo()
	{
		// Only the description is set here; the link name and URL are filled once in Update.
		Facebook.Description = App.UI.GetGameMessage( Message.Game_msg.SNS_MSG_TITLE );
	}

	////////////////////////////////////////////////////
	//	OnRequestCreateResultFacebookInfo
	////////////////////////////////////////////////////
	protected	override	void	OnRequestCreateResultFacebookInfo()
	{
		if( IsMultiPlayer ){
			// The Facebook result description gets nothing appended after the third fragment.
			Facebook.Description = App.UI.GetGameMessage( Message.Game_msg.SNS_MSG_MULTI_RESULT_00 ) + App.UI.GetGameMessage( Message.Game_msg.SNS_MSG_MULTI_RESULT_01 ).Replace( "XXX", CustomSaveData.save_field.multiWin.ToString() ) + GameParameter.GetInstance().GetHonor( CustomSaveData.save_field.multiWin ) + App.UI.GetGameMessage( Message.Game_msg.SNS_MSG_MULTI_RESULT_02 );
		}else{
			Facebook.Description = App.UI.GetGameMessage( Message.Game_msg.SNS_MSG_RESULT_00 ) + App.UI.GetGameMessage( Message.Game_msg.SNS_MSG_RESULT_01 ).Replace( "XXX", Player.GetScore().ToString()) + App.UI.GetGameMessage( Message.Game_msg.SNS_MSG_RESULT_02 );
		}
	}

	////////////////////////////////////////////////////
	//	OnRequestCreateGooglePlusMessage
	//  GooglePlus用文章作成リクエスト
	////////////////////////////////////////////////////
	protected	override	void	OnRequestCreateGooglePlusMessage()
	{
		// Same title-plus-URL text as the Line message.
		m_GooglePlusMessage = App.UI.GetGameMessage( Message.Game_msg.SNS_MSG_TITLE ) + App.UI.GetGameMessage( Message.Game_msg.ANDROID_URL );
	}

	////////////////////////////////////////////////////
	//	OnRequestCreateResultGooglePlusMessage
	//  GooglePlus用文章作成リクエスト
	////////////////////////////////////////////////////
	protected	override	void	OnRequestCreateResultGooglePlusMessage()
	{
		if( IsMultiPlayer ){
			// As with Facebook, the Google+ result text gets no URL appended.
			m_GooglePlusMessage = App.UI.GetGameMessage( Message.Game_msg.SNS_MSG_MULTI_RESULT_00 ) + App.UI.GetGameMessage( Message.Game_msg.SNS_MSG_MULTI_RESULT_01 ).Replace( "XXX", CustomSaveData.save_field.multiWin.ToString() ) + GameParameter.GetInstance().GetHonor( CustomSaveData.save_field.multiWin ) + App.UI.GetGameMessage( Message.Game_msg.SNS_MSG_MULTI_RESULT_02 );
		}else{
			m_GooglePlusMessage = App.UI.GetGameMessage( Message.Game_msg.SNS_MSG_RESULT_00 ) + App.UI.GetGameMessage( Message.Game_msg.SNS_MSG_RESULT_01 ).Replace( "XXX", Player.GetScore().ToString()) + App.UI.GetGameMessage( Message.Game_msg.SNS_MSG_RESULT_02 );
		}
	}


	////////////////////////////////////////////////////
	//	OnRequestCreateMyHighScore
	//  SNSに独自フォーマットのハイスコアを出したい場合はここで
	////////////////////////////////////////////////////
	protected	override	void	OnRequestCreateMyHighScore()
	{
		// The custom high score shown on SNS is the multiplayer win count as decimal text.
		RankingHighScore = CustomSaveData.save_field.multiWin + "";
	}

	////////////////////////////////////////////////////
	//	IsGameState
	////////////////////////////////////////////////////
	public	static	bool	IsGameState()
	{
		// True only in the GAME state with the pause menu hidden; GameUIManager ignores button
		// input otherwise.
		return( App.State.CurrentStateNo == ApplicationManager.STATE.GAME && !App.UI.PauseMenu.gameObject.activeSelf );
	}

	// ここから下プラットフォーム固有処理
	////////////////////////////////////////////////////
	//	Update
	////////////////////////////////////////////////////
	private void Update ()
	{

#region リンクに使うURLなどの設定

		//一度きりの処理

		//フェースブックに使うリンク用の名前を設定
		if( m_IsFaceBook == false )
		{
			// The flag is set first, so the link setup below runs only once per instance.
			m_IsFaceBook = true;

			Facebook.LinkName = App.UI.GetGameMessage( Message.Game_msg.GAME_TITLE );
			// The same URL message that the share texts append.
			Facebook.LinkURL= App.UI.GetGameMessage( Message.Game_msg.ANDROID_URL );
		}

#endregion 

	}
}

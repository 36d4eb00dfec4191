/*
 * Runs the timed round. GameStart resets and unpauses, then Update calls ExecGame each frame,
 * which counts m_Timer down from GameParameter.MaxTime, shrinks the gauge, fades the backgrounds,
 * fires scheduled time events and calls RateManager. When the timer drops below zero, FinishTouch
 * blocks touches, shows the time-over banner and switches to ExecFinish. ExecFinish waits for
 * pressed panels to release and all panels to settle, triggers any remaining egg and bomb panels,
 * then calls FinishGame to save scores and show or sync the result. Clouds scroll every frame,
 * even while paused.
 */
using UnityEngine;

public class TimeManager : Singleton<TimeManager>
{
	/// <summary>
	/// Seconds left in the round, counting down from GameParameter.MaxTime.
	/// </summary>
	public float m_Timer = 0f;
	/// <summary>
	/// Time gathered in ExecFinish; a negative value adds extra delay before the next check.
	/// </summary>
	public float m_FinishTimer = 0f;
	public GameObject m_GaugeObject = null;
	
	public exSprite m_BG = null;
	public exSprite m_BG2 = null;
	public exSprite m_BGTown = null;
	public exSprite m_BG2Town = null;
	public exSprite m_Sky_0 = null;
	public exSprite m_Sky_1 = null;
	public exSprite m_BGCloud1_0 = null;
	public exSprite m_BGCloud1_1 = null;
	public exSprite m_BGCloud2_0 = null;
	public exSprite m_BGCloud2_1 = null;
	
	public bool IsPause { get { return m_IsPause; } }
	public bool m_IsPause = true;
	
	public System.Action Exec = null;

	public float Timer { get { return m_Timer; } }
	public delegate void ExecEvent();
	public delegate void TimeEvent( float time );
	public System.Action OnTimeEvent;
	public float m_EventInterbal;
	public float[] m_EventTable;
	/// <summary>
	/// Timer value when the last event fired; the gap from it to m_Timer is compared with the
	/// interval or the table entry.
	/// </summary>
	private float m_LastEventTime;
	/// <summary>
	/// Index of the next m_EventTable entry to use.
	/// </summary>
	private int  m_EmitEventCount;

	public float EventInterbal { get { return m_EventInterbal; } set { m_EventInterbal = value; } }
	public float[] EventTable { get { return m_EventTable; } set { m_EventTable = value; } }
	
	void Start()
	{
		Reset();
	}
	
	private float m_CloudOffset;
	
	void Update()
	{
		UpdateCloud();
		if( m_IsPause )	{ return; }
		if( Exec != null ) { Exec(); }
	}
	
	public void Reset()
	{
		m_IsPause = true;
		m_Timer = GameParameter.MaxTime;
		m_LastEventTime = GameParameter.MaxTime;
		m_EmitEventCount = 0;
		
		m_GaugeObject.SetActive( true );
		transform.localScale = Vector3.one;
		
		m_BG.color = Color.white;
		m_BGTown.color = Color.white;
		m_BGCloud1_0.color = Color.white;
		m_BGCloud1_1.color = Color.white;
		m_Sky_0.color = Color.white;
		m_Sky_1.color = Color.white;
		
		// transformはコンポーネント実体のも変更する必要がある. (UpdateCloudの曇が止まったポイントで止めるPositionにいたす。)
		Vector3 pos0 = m_BGCloud1_0.transform.position;
		Vector3 pos1 = m_BGCloud1_1.transform.position;
		pos0.x = m_CloudOffset;	// 遠景に合わせる。
		// The second cloud sits 632 units left of the first, so the pair covers one seamless loop.
		pos1.x = m_CloudOffset - 316f * 2;
		m_BGCloud1_0.transform.position = pos0;
		m_BGCloud1_1.transform.position = pos1;
		m_BGCloud2_0.transform.position = pos0;
		m_BGCloud2_1.transform.position = pos1;
		
		Singleton<PuzzleGenerator>.GetInstance().IsTouch = true;
		Singleton<PuzzleGenerator>.GetInstance().IsVibe = false;
		Singleton<PuzzleGenerator>.GetInstance().FirstPanelKind = PuzzleKind.NONE;	// 初回生成時の種類登録を解除する。
		
		m_GaugeObject.transform.localScale = new Vector3( 1f, 1f, 1f );
	}
	
	public void GameStart()
	{
		Reset();
		// Reset always sets the pause flag, so this toggle always unpauses.
		m_IsPause = !m_IsPause;
		
		Singleton<PuzzleGenerator>.GetInstance().IsPause = m_IsPause;	// PuzzleItemクラスに入るもの、全部止まる。
		
		GameUIManager uiMng = GameController.ButtonTargetObject.GetComponent<GameUIManager>();
		if( uiMng != null )
		{
			uiMng.ControllerEnabled = ! m_IsPause;
			uiMng.BackKeyEnabled = ! m_IsPause;
		}
		
		Exec = ExecGame;
		
		App.Sound.FadeBGM( "GAME", 1, SoundManager.SOUND_KIND.BGM_00 );
	}
	
	public void ExecGame()
	{
		m_Timer -= Time.deltaTime;
		
		if( m_Timer < 0f )
		{
			FinishTouch();
			App.Sound.StopBGM( "", 1, SoundManager.SOUND_KIND.BGM_00 );
			
			return;
		}
		
		// Vibe mode starts on the first frame the timer falls below ViberateTime; IsVibe stops
		// repeat calls until Reset.
		if( ! Singleton<PuzzleGenerator>.GetInstance().IsVibe && m_Timer < GameParameter.ViberateTime )
		{
			Singleton<PuzzleGenerator>.GetInstance().SetVibeMode();
		}
		
		ExecTimeEvent();
		
		// Fraction of time left: with MaxTime 60 and 15 seconds left, the gauge width and
		// background alpha are 0.25.
		float scaleTime = m_Timer / GameParameter.MaxTime;
		
		// Reached only when m_Timer is exactly 0, since negative values return earlier; the gauge
		// is then hidden and the scale set back to full.
		if( scaleTime <= 0f )
		{
			scaleTime = 1f;
			m_GaugeObject.SetActive( false );
		}
		
		transform.localScale = new Vector3( scaleTime, 1.0f, 1.0f );
		m_GaugeObject.transform.localScale = new Vector3( scaleTime, 1f, 1f );
		
		m_BG.color = new Color( 1f, 1f, 1f, scaleTime );
		m_BGTown.color = new Color( 1f, 1f, 1f, scaleTime );
		m_BGCloud1_0.color = new Color( 1f, 1f, 1f, scaleTime );
		m_BGCloud1_1.color = new Color( 1f, 1f, 1f, scaleTime );
		m_Sky_0.color = new Color( 1f, 1f, 1f, scaleTime );
		m_Sky_1.color = new Color( 1f, 1f, 1f, scaleTime );
		
		// While the game runs, clouds advance a second time in the same frame, so they scroll
		// twice as fast as when paused.
		UpdateCloud();
		
		Singleton<RateManager>.GetInstance().ExecRate();
	}
	
	private void UpdateCloud()
	{
		// The offset grows 10 units per second and wraps at 632; after 63.2 seconds it is back to
		// 0.
		m_CloudOffset += Time.deltaTime * 10f;
		if( m_CloudOffset >= 316f * 2 ) { m_CloudOffset = 0f; }

		// transformはコンポーネント実体のも変更する必要がある.
		var pos = m_BGCloud1_0.transform.position;
		pos.x = m_CloudOffset;
		m_BGCloud1_0.transform.position = pos;
		
		pos = m_BGCloud1_1.transform.position;
		pos.x = m_CloudOffset - 316f * 2;
		m_BGCloud1_1.transform.position = pos;
		
		pos = m_BGCloud2_0.transform.position;
		pos.x = m_CloudOffset;
		m_BGCloud2_0.transform.position = pos;
		
		pos = m_BGCloud2_1.transform.position;
		pos.x = m_CloudOffset - 316f * 2;
		m_BGCloud2_1.transform.position = pos;
	}
	
	public void ExecFinish()
	{
		m_FinishTimer += Time.deltaTime;
		
		// Checks run every 0.75 seconds; resetting to -0.2 puts the next check 0.95 seconds later.
		if( m_FinishTimer >= 0.75f )
		{
			m_FinishTimer = 0f;
			
			if( Singleton<PuzzleGenerator>.GetInstance().m_PressList.Count > 0 )
			{
				// Pressed panels are released first, and the finish waits for that before going
				// on.
				Singleton<PuzzleGenerator>.GetInstance().ReleaseToDestroy();
				m_FinishTimer = -0.2f;
				
				return;
			}
			
			foreach( var panel in Singleton<PuzzleGenerator>.GetInstance().m_PuzzleList )
			{
				// Any panel not in STAY postpones the finish.
				if( panel.m_State != PuzzleState.STAY )
				{
					m_FinishTimer = -0.2f;
					
					return;
				}
			}
			
			foreach( var panel in Singleton<PuzzleGenerator>.GetInstance().m_PuzzleList )
			{
				// Only one egg or bomb panel is triggered per check, so each remaining one takes
				// its own cycle before the game ends.
				if( panel.IsEggPanel( panel.m_Kind ) )
				{
					panel.OnTouchEggItem();
					return;
				}
			}
			
			foreach( var panel in Singleton<PuzzleGenerator>.GetInstance().m_PuzzleList )
			{
				if( panel.IsBombPanel( panel.m_Kind ) )
				{
					panel.OnTouchBombItem();
					return;
				}
			}
			
			Singleton<ReadyController>.GetInstance().PlayTimeOverOut();
			
			// Pausing stops Update from calling ExecFinish again.
			m_IsPause = true;
			Invoke( "FinishGame", 0f );
		}
	}
	
	public void FinishTouch()
	{
		m_Timer = 0f;
		m_FinishTimer = 0f;
		Singleton<PuzzleGenerator>.GetInstance().IsTouch = false;
		Singleton<ReadyController>.GetInstance().PlayTimeOverSet();
		
		Exec = ExecFinish;
	}
	
	public void FinishGame()
	{
		m_Timer = 0f;
		m_IsPause = true;
		
		Singleton<PuzzleGenerator>.GetInstance().IsPause = m_IsPause;	// PuzzleItemクラスに入るもの、全部止まる。
		Singleton<PuzzleGenerator>.GetInstance().IsTouch = true;
		
		//-----------
		
		// 分離する。
		// 終了処理。
		bool isHigh = GameController.GetInstance().CheckHighScore();
		
		if( isHigh )
		{
			CustomSaveData.save_field.highScore = Player.GetScore();
		}
		
		// When the stored post data counts as old, the local best is cleared, so this round's
		// score starts a new local record.
		if( CustomSaveData.PrefsCheckPostDataOld() )
		{
			CustomSaveData.prefs_field.localHighScore = 0;
		}
		
		// The timestamp is stored only along with a new local best.
		if( Player.GetScore() > CustomSaveData.prefs_field.localHighScore )
		{
			CustomSaveData.prefs_field.localHighScore = Player.GetScore();
			CustomSaveData.prefs_field.lastPostData = System.DateTime.Now.ToString();
		}
		
		CustomSaveData.save_field.resultCount++;
		CustomSaveData.Save();

		// start
		// 追加
		string honor = Singleton<GameParameter>.GetInstance().GetHonor( CustomSaveData.save_field.multiWin );
		Player.LastHonor = honor;
		// end
		
		if( GameController.IsMultiPlayer )
		{
			// In multiplayer the score goes to BattleManager instead of opening the result screen
			// here.
			Singleton<BattleManager>.GetInstance().SyncResult( Player.GetScore() );
		}
		else
		{
			App.UI.CreateResult( Player.GetScore().ToString(), honor, isHigh );
		}

		// SE.
		App.Sound.PlaySE( "JNG_RESULT", -1 );
	}
	
	public void OnPause()
	{
		// One flag drives the puzzle generator and the UI controls, so they pause and resume
		// together.
		m_IsPause = !m_IsPause;
		
		Singleton<PuzzleGenerator>.GetInstance().IsPause = m_IsPause;	// PuzzleItemクラスに入るもの、全部止まる。
		
		GameUIManager uiMng = GameController.ButtonTargetObject.GetComponent<GameUIManager>();
		if( uiMng != null )
		{
			uiMng.ControllerEnabled = ! m_IsPause;
			uiMng.BackKeyEnabled = ! m_IsPause;
		}
		
		if( m_IsPause )
		{
			App.UI.PauseMenu.Open();
			App.Sound.PlaySE( "OK", -1 );

			App.Sound.PauseBGM( "GAME", true, SoundManager.SOUND_KIND.BGM_00 );
		}
		
		else
		{
			App.Sound.PlaySE( "CANCEL", -1 );
			
			App.Sound.PauseBGM( "GAME", false, SoundManager.SOUND_KIND.BGM_00 );
		}
	}
	
	public void SetTimeEvent( float iInterbal, System.Action iAction )
	{
		// Interval mode clears the table, so ExecTimeEvent uses only the interval.
		m_EventInterbal = iInterbal;
		m_EventTable	= null;		// 設定しない時は、クリアにしておく。
		OnTimeEvent     = iAction;
	}
	
	public void SetTimeEvent( float[] iTable, System.Action iAction )
	{
		// Table mode sets the interval to -1, so ExecTimeEvent uses the table instead.
		m_EventInterbal = - 1f;
		m_EventTable	= iTable;
		OnTimeEvent     = iAction;
	}
	
	public void ExecTimeEvent()
	{
		if( OnTimeEvent == null ) { return; }		// イベント設定なければreturn;
		
		// Interval mode: with interval 5 and MaxTime 60, the first event fires on the first frame
		// the timer is below 55, and each later event fires once more than 5 seconds have passed
		// since the last.
		if( m_EventInterbal > 0f )
		{
			if( m_LastEventTime - m_Timer > m_EventInterbal )
			{
				m_LastEventTime = m_Timer;
				OnTimeEvent();
			}
		}
		else if( m_EventTable != null && m_EmitEventCount < m_EventTable.Length && m_LastEventTime - m_Timer > m_EventTable[ m_EmitEventCount ] )
		{
			// Table mode: each entry is the gap since the previous event; {10, 5} fires more than
			// 10 seconds in, then more than 5 after that, and nothing fires after the last entry.
			m_LastEventTime = m_Timer;
			++m_EmitEventCount;
			OnTimeEvent();
		}
	}
}

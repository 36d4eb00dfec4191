/*
 * Rival character that throws attack bombs at the player and turns puzzle panels into obstacles.
 * AddBombCount banks throws, and after GameStart unpauses it, Update runs the current Exec state.
 * ExecWait moves to ExecThrow while bombs are owed, and ExecThrow, at most once per second, asks
 * PuzzleGenerator for a panel to convert, picks the next pooled bomb and starts PlayThrowBomb.
 * That coroutine lifts the bomb to an alternating hand spot, arcs it onto the player, then
 * launches it at the panel, whose completion handler returns the bomb to the pool and sets the
 * obstacle sprite.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RivalAvatar : MonoBehaviour
{
	public enum Mode : int
	{
		NORMAL = 0,
		DAMAGE,
	}
	
	[SerializeField] private GameObject m_BombsRoot = null;
	[SerializeField] private GameObject m_GamePanel = null;
	[SerializeField] private exSprite m_Sprite = null;
	[SerializeField] private PlayerAvatar m_PlayerAvatar = null;
	[SerializeField] private exSpriteFont m_NameLabel = null;
	/// <summary>
	/// Pool of bombs used in turn by ExecThrow; it must not be empty, since the index is taken
	/// modulo its count.
	/// </summary>
	[SerializeField] private List<AttackBomb> m_BombsList = new List<AttackBomb>();
	
	private Mode m_Mode = Mode.NORMAL;
	private int m_KindIndex = 0;
	private Transform m_CacheTrans = null;

	private int m_BombIndex = 0;
	private int m_ThrowIndex = 0;
	/// <summary>
	/// Throws still owed: raised by AddBombCount, lowered by one per throw, cleared by Reset.
	/// </summary>
	private int m_BombReserve = 0;
	/// <summary>
	/// Cooldown in seconds before the next throw; ExecThrow sets it to 1 after each throw and both
	/// states count it down.
	/// </summary>
	private float m_PreThrowTime = 0;
	
	/// <summary>
	/// Local spots the bomb rises to before a throw, paired by index with m_ThrowRotations, so
	/// throws switch sides with a tilt of +10 or -10 degrees.
	/// </summary>
	private Vector3[] m_ThrowPositions =
	{
		new Vector3( -24, +45, 0 ),
		new Vector3( +24, +45, 0 ),
	};
	
	private float[] m_ThrowRotations =
	{
		+10,
		-10,
	};
	
	private bool m_IsPause = true;
	public bool IsPause { get { return m_IsPause; } set { m_IsPause = value; } }
	
	/// <summary>
	/// Per-frame state run by Update only while unpaused; null after Reset until GameStart.
	/// </summary>
	public System.Action Exec = null;
	
	#region // Relational Object Methods .............................
	
	private void Awake()
	{
		m_CacheTrans = transform;
	}
	
	public void Reset()
	{
		m_IsPause = true;
		foreach( var b in m_BombsList )		{ ResetBomb( b ); }
		m_BombReserve = 0;
		m_PreThrowTime = 0;
		Exec = null;
	}
	
	public void ResetBomb( AttackBomb b )
	{
		// Reparenting under m_BombsRoot undoes the detach made at launch, so pooled bombs stay
		// under one root.
		b.transform.parent = m_BombsRoot.transform;
		b.InitPosition = Vector3.zero;
		b.Reset();
		b.gameObject.SetActive( false );
	}
	
	public void GameStart()
	{
		m_IsPause = false;
		Exec = ExecWait;
	}

	private void Update()
	{
		if( m_IsPause )		{ return; }
		if( Exec != null ) { Exec(); }
	}
	
	#endregion; //...........................................................

	public void AddBombCount( int count )
	{
		m_BombReserve += count;
	}
	
	private void ExecWait()
	{
		m_PreThrowTime -= Time.deltaTime;
		// Assigning ExecWait again keeps this state, which only counts the cooldown down while no
		// bombs are owed.
		if( m_BombReserve > 0 )		{ Exec = ExecThrow; }
		else						{ Exec = ExecWait; }	// 再帰
	}
	
	private void ExecThrow()
	{
		if( m_BombReserve <= 0 )			return;
		
		m_PreThrowTime -= Time.deltaTime;
		// The cooldown also runs here, so a throw waits until the full second since the previous
		// one has passed.
		if( m_PreThrowTime > 0 )			return;
			
		PuzzleItem target = Singleton<PuzzleGenerator>.GetInstance().ChangeToObstacle();
		// When no panel can be converted, the reserve is kept and the attempt repeats next frame.
		if( target == null )				return;
		
		// The index advances before use and Reset does not clear it; with three bombs, throws from
		// a fresh start use 1, 2, 0, 1.
		m_BombIndex++; m_BombIndex %= m_BombsList.Count;	// 投げる爆弾のindex増やす
		
		var bomb = m_BombsList[ m_BombIndex ];
		StartCoroutine( PlayThrowBomb( target, bomb ) );
		
		m_PreThrowTime = 1f;
		m_BombReserve--;
		
		Exec = ExecWait;
	}
	
	private IEnumerator PlayThrowBomb( PuzzleItem targetItem, AttackBomb bomb )
	{
		int seq = 0;
		
		// throw
		
		m_ThrowIndex++; m_ThrowIndex %= m_ThrowPositions.Length;
		// The throw index alternates 1, 0, 1 across throws, taking the two spots in turn.
		var throwPosition = m_ThrowPositions[ m_ThrowIndex ];
		var throwRotation = m_ThrowRotations[ m_ThrowIndex ];

		bomb.transform.localRotation = Quaternion.Euler( Vector3.forward * throwRotation );
		bomb.gameObject.SetActive( true );
		iTween.MoveTo( bomb.gameObject, iTween.Hash( "position", throwPosition,
													 "time", .2f,
													 "islocal", true,
													 "easetype", iTween.EaseType.easeOutQuad,
													 "oncomplete", (System.Action<Vector3>)( ( v ) => {
														 seq++;
													 } ) ) );
		
		// seq is raised by the tween's oncomplete callback, so polling each frame waits for the
		// move to finish.
		while( seq <= 0 )	{ yield return new WaitForEndOfFrame(); }
		
		// wait
		
		yield return new WaitForSeconds( 1f );
		
		// throw
		
		var pPos = m_PlayerAvatar.transform.position + Vector3.right * 70f;
		// The arc's target is 70 units right of the player; its middle point lies halfway between
		// bomb and target and 40 units higher, both points at the player's z minus 20.
		var bPos = bomb.transform.position;
		var pThrowPath = new Vector3[]
		{
			new Vector3( ( pPos.x + bPos.x ) / 2 , ( pPos.y + bPos.y ) / 2 + 40, pPos.z - 20 ),
			new Vector3( pPos.x        ,         pPos.y             , pPos.z - 20 ),
		};
		
		iTween.MoveTo( bomb.gameObject, iTween.Hash( "path", pThrowPath,
													 "time", 0.4f,
													 "easetype", iTween.EaseType.linear,
													 "oncomplete", (System.Action<Vector3>)( ( _v ) => {
														 m_PlayerAvatar.ShowEmoCaution( 0.5f );
														 m_PlayerAvatar.ShowDamage( 0.5f );
														 seq++;
													 } ) ) );
		
		while( seq <= 1 )	{ yield return new WaitForEndOfFrame(); }
		
		// set finish action.
		
		var targetPosition = targetItem.transform.position;
		// Runs when the bomb's own throw ends: returns it to the pool, plays the damage sound,
		// marks the target panel as an obstacle and shakes the game panel.
		bomb.OnComplete += delegate() {
			bomb.gameObject.SetActive( false );
			bomb.transform.parent = m_BombsRoot.transform;
			ResetBomb( bomb );
			App.Sound.PlaySE( "DAMAGE", -1 );

			targetItem.SetSprite( PuzzleKind.PANEL_OBSTACLE );
			iTween.ShakePosition( m_GamePanel, iTween.Hash( "amount", Vector3.one * 5f, "time", 0.3f ) );
		};

		// Keeps the bomb's current z so that only x and y head toward the panel.
		bomb.EndPos = new Vector3( targetPosition.x, targetPosition.y, bomb.transform.position.z );
		
		// Unparented for the final flight; ResetBomb in the completion handler puts it back under
		// m_BombsRoot.
		bomb.transform.parent = null;
		bomb.PlayThrow();

		// 中間時間入れる。
		yield return new WaitForSeconds( 0.1f );
		// ここでは終了させない。
		// 処理終了
	}
	
	public void ShowDamage( float timeout )
	{
		StartCoroutine( IE_ShowDamage( timeout ) );
	}
	
	/// <summary>
	/// Shows the damage face for timeout seconds, then the normal face; overlapping calls each
	/// restore NORMAL when they end.
	/// </summary>
	private IEnumerator IE_ShowDamage( float timeout )
	{
		SetSprite( Mode.DAMAGE );
		yield return new WaitForSeconds( timeout );
		SetSprite( Mode.NORMAL );
	}
	
	public void SetName( string name )
	{
		m_NameLabel.text = name;
	}
	
	// setter

	public void SetKind( int kind )
	{
		m_KindIndex = kind;
	}
	
	/// <summary>
	/// Builds the atlas name from kind and mode: kind 1 in DAMAGE gives "panel_d_90". Kinds outside
	/// 0–3 fall back to "c".
	/// </summary>
	public void SetSprite( Mode mode )
	{
		string kindText = "c";
		switch( m_KindIndex )
		{
			case 0:	kindText = "c";	break;
			case 1:	kindText = "d";	break;
			case 2:	kindText = "e";	break;
			case 3:	kindText = "a";	break;
		}
		
		m_Mode = mode;
		
		string modeText = "1";
		switch( m_Mode )
		{
			case Mode.NORMAL:	modeText = "01";	break;
			case Mode.DAMAGE:	modeText = "90";	break;
		}
		
		string text = "panel_" + kindText + "_" + modeText;
		
		m_Sprite.SetSprite( m_Sprite.atlas, m_Sprite.atlas.GetIndexByName( text ), false );
	}
}

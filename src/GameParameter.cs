/*
 * Holds the tunable game settings as serialized fields on one singleton and exposes them through
 * static properties that call GetInstance(), so each such property needs that singleton to exist.
 * The honor, area and avatar tables are serialized DataClassBase lists. Lookups against them take
 * a win count and either pick a title string or decide whether an area or avatar is unlocked.
 * Start rebuilds the per-count score table from the panel grid size and keeps only its configured
 * first entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;


public class GameParameter :  Singleton<GameParameter>
{
	/// <summary>
	/// Read by GetHonor, which walks its entries from the last one down.
	/// </summary>
	[SerializeField] protected  HonorList	m_HonorList;
	/// <summary>
	/// Read by GetArea and GetNextAreaLeftWinCount.
	/// </summary>
	[SerializeField] protected  AreaList	m_AreaList;
	/// <summary>
	/// Indexed directly by avatar number in GetAvator and IsJustUnlockAvator.
	/// </summary>
	[SerializeField] protected  AvatorList	m_AvatorList;

	public float		m_ToStartSeconds   = 1.0f;		///< ゲームスタートを早く見せること用
	public float		m_OneGameMaxSeconds = 60f;		///< 制限時間
	public float		m_ViberateTime = 10.0f;			///< 時間がバイブレーションしだす時間
	public float		m_RateUpBonusSeconds = 3f;		///< 上昇率ボーナス秒数

	// シングル専用
	public float		m_AdditionalRate = 0.1f;		///< 上昇値
	public float		m_ReleaseToDestroyTime = 0.5f;	///< 離してから破壊するまでの時間

	// マルチ専用
	public float		m_RateDownSpeed  = 1.0f;		///< 上昇値減少スピード
	public float		m_RateMaxValue = -1;			///< 上昇値が一定数を超えたらマルチでも時間切れとする値 -1で無効

	public Vector2		m_PanelLength   = new Vector2( 7.0f, 7.0f );		///< 生成するパネルの縦横の長さ
	public Vector2		m_PanelSize     = new Vector2( 55.0f, 55.0f );		///< パネルのサイズ
	/// <summary>
	/// Exposed as PanelPadding.
	/// </summary>
	public float		m_Padding = 4.0f;
	public Vector2		m_WipePanelSize     = new Vector2( 22.0f, 22.0f );		///< こすパネルのサイズ
	/// <summary>
	/// Exposed as WipePanelPadding.
	/// </summary>
	public float		m_WipePadding = 0.5f;
	public float		m_FallSpeedRate = 15.0f;		///< パズルの生成スピード調整
	public int			m_DestroyCountMin = 2;			///< 消えるパズルの条件
	public int			m_ChangeBombCountMin = 5;		///< 爆弾が変化する条件
	public int			m_PanelKindLength  = 4;			///< パネルの種類
	public int			m_AvaterKindLength = 4;			///< マルチのアイコンの数
	public int 			m_AreaLength	= 11;			///< エリアの0スタートの最後の数
	public int			m_ScoreCoeffcient = 100;		///< 得点係数
	/// <summary>
	/// Replaced in Start whenever it has at least one entry; only index 0 keeps the value set in
	/// the inspector.
	/// </summary>
	public int[]		m_AddScoreTable;

	// パズルパネルテクスチャ名
	public string		m_PanelTexNameHead    = "panel_";
	public string[]		m_PanelTexNameKinds;	///< パズルパネルのテクスチャ名
	/// <summary>
	/// Searched by GetPanelTexNameParts; the order of entries decides which match is returned.
	/// </summary>
	public List<PanelPartsName> m_PanelTexNameParts = new List<PanelPartsName>();

	public bool			m_EnableTable;
	public bool			m_EnableInterbal = true;
	public float		m_WhiteTimeInterbal = 5.0f;
	public float[]		m_WhiteTimeTable;

	// 解像度調整　ジェネレータ
	public bool			m_IsResolutionGenerator = true;
	/// <summary>
	/// Upper bound for the aspect-ratio scale that GameUILayout.SetLayout applies to the puzzle
	/// generator.
	/// </summary>
	public float		m_GeneratorScaleRateMax = 1.05f;

	// 解像度調整　左右壁
	public float		m_SideBlockColliderScale = 1.15f;

	// パネル用のレイヤー
	public LayerMask	m_PuzzleLayer = 0;

	// パネルの画像サイズ
	public Vector2	m_SpriteSize = Vector2.one * 0.17f;

	public	static	HonorList	HonorList		{  get { return( GameParameter.GetInstance().m_HonorList ); } }
	public	static	AreaList	AreaList		{  get { return( GameParameter.GetInstance().m_AreaList ); } }
	public	static	AvatorList	AvatorList		{  get { return( GameParameter.GetInstance().m_AvatorList ); } }
	public	static	float		ToStartSeconds {  get	{ return( GameParameter.GetInstance().m_ToStartSeconds ); } }
	public	static	float		MaxTime {  get	{ return( GameParameter.GetInstance().m_OneGameMaxSeconds ); } }
	public	static	float		ViberateTime {  get	{ return( GameParameter.GetInstance().m_ViberateTime ); } }
	public	static	float		BonusTime {  get	{ return( GameParameter.GetInstance().m_RateUpBonusSeconds ); } }
	public	static	float		AdditionalRate {  get	{ return( GameParameter.GetInstance().m_AdditionalRate ); } }
	public	static	float		ReleaseToDestroyTime {  get	{ return( GameParameter.GetInstance().m_ReleaseToDestroyTime ); } }

	/// <summary>
	/// A value of zero or below falls back to 1.0; for example, a configured 0 or -2 is read as
	/// 1.0.
	/// </summary>
	public	static	float		RateDownSpeed {  get	{ return( GameParameter.GetInstance().m_RateDownSpeed > 0 ? GameParameter.GetInstance().m_RateDownSpeed : 1.0f ); } }
	public	static	float		RateMaxValue {  get	{ return( GameParameter.GetInstance().m_RateMaxValue ); } }

	public	static	LayerMask	PuzzleLayer {  get	{ return( GameParameter.GetInstance().m_PuzzleLayer ); } }

	public	static	Vector2		PanelLength {  get	{ return( GameParameter.GetInstance().m_PanelLength ); } }
	public	static	Vector2		PanelSize {  get	{ return( GameParameter.GetInstance().m_PanelSize ); } }
	public	static	float		PanelPadding {  get	{ return( GameParameter.GetInstance().m_Padding ); } }

	public	static	Vector2		WipePanelSize {  get	{ return( GameParameter.GetInstance().m_WipePanelSize ); } }
	public	static	float		WipePanelPadding {  get	{ return( GameParameter.GetInstance().m_WipePadding ); } }

	public	static	Vector2		PuzzleSpriteSize {  get	{ return( GameParameter.GetInstance().m_SpriteSize ); } }
	public	static	float		PuzzleFallSpeedRate {  get	{ return( GameParameter.GetInstance().m_FallSpeedRate ); } }
	public	static	int			PuzzleDestroyCountMin {  get	{ return( GameParameter.GetInstance().m_DestroyCountMin ); } }
	public	static	int			ChangeBombCountMin {  get	{ return( GameParameter.GetInstance().m_ChangeBombCountMin ); } }

	/// <summary>
	/// The setter writes into the singleton, so a change is seen by every later reader.
	/// </summary>
	public	static	int			PanelKindLength {  get	{ return( GameParameter.GetInstance().m_PanelKindLength ); } set { GameParameter.GetInstance().m_PanelKindLength = value; } }
	public	static	int			AvatarKindLength {  get	{ return( GameParameter.GetInstance().m_AvaterKindLength ); } }
	public	static	int			AreaLength {  get	{ return( GameParameter.GetInstance().m_AreaLength ); } }
	public	static	int[]		ScoreTable {  get	{ return( GameParameter.GetInstance().m_AddScoreTable ); } }

	public	static	string		PanelTexNameHead {  get	{ return( GameParameter.GetInstance().m_PanelTexNameHead ); } }
	public	static	string[]	PanelTexNameKinds {  get	{ return( GameParameter.GetInstance().m_PanelTexNameKinds ); } }
	/// <summary>
	/// Returns the column of the first entry for iPart that has a non-empty column, or string.Empty
	/// when none matches.
	/// </summary>
	public	static	string		GetPanelTexNameParts( PanelParts iPart )
	{
		string	column = string.Empty;
		GameParameter.GetInstance().m_PanelTexNameParts.ForEach( delegate(PanelPartsName entry)
		                                                        {
			// column is only replaced while it is still empty, so later entries for the same part
			// cannot override an earlier non-empty one.
			if( column.Equals(string.Empty) && entry.parts == iPart ){
				column = entry.column;
			}
		});
		return( column );
	}


	public	static	float		WhiteTimeInterbal {  get	{ return( GameParameter.GetInstance().m_WhiteTimeInterbal ); } }
	public	static	float[]		WhiteTimeTable {  get	{ return( GameParameter.GetInstance().m_WhiteTimeTable ); } }

	public	static	bool		IsEnableInterbal { get { return( GameParameter.GetInstance().m_EnableInterbal ); } }
	public	static	bool		IsResolutionGenerator { get { return( GameParameter.GetInstance().m_IsResolutionGenerator ); } }
	public	static	float		GeneratorScaleRateMax { get { return( GameParameter.GetInstance().m_GeneratorScaleRateMax ); } }
	public	static	float		SideBlockColliderScale { get { return( GameParameter.GetInstance().m_SideBlockColliderScale ); } }


	/// <summary>
	/// Scans from the last entry down and stops at the first entry whose threshold is at or below
	/// winCount, or at entry 0, provided its message text is not empty. With thresholds 0, 3, 10
	/// and winCount 5, entry 2 fails and entry 1 matches. Entry 0 is accepted whatever its
	/// threshold, and an entry with empty text lets the scan continue downward.
	/// </summary>
	public	string	GetHonor( int 	winCount )
	{
		if( m_HonorList != null )
		{
			HonorList.InnerClass[] honors = m_HonorList.Param;
			
			for( int honorIndex = honors.Length - 1; honorIndex >= 0; --honorIndex )
			{
				//デフォルト値として、最下位のは0で設定しているので以上かどうかで値が正しくなる
				if( winCount >= honors[honorIndex].Value || honorIndex == 0 )
				{
					//連勝数、表示数から称号（文章）を参照する
					Message.Game_msg honor_key = (Message.Game_msg)System.Enum.Parse(typeof(Message.Game_msg), honors[honorIndex].Key);
					
					// The entry's key is parsed as a Message.Game_msg name, so each key must name
					// a member of that enum.
					string honor = App.UI.GetGameMessage(honor_key);
					
					if( !string.IsNullOrEmpty(honor) )
					{
						return honor;
					}
				}
			}
		}
		// Reached when there is no list or every accepted entry had empty text.
		return	string.Empty;
	}
	
	/// <summary>
	/// True when any entry for areaIndex has a threshold at or below winCount. Entries for other
	/// areas are ignored, and several entries may share an area number.
	/// </summary>
	public	bool	GetArea( int areaIndex, int winCount )
	{
		if( m_AreaList != null )
		{
			AreaList.InnerClass[] areas = m_AreaList.Param;
			
			for( int entryIndex = 0; entryIndex < areas.Length; ++entryIndex )
			{
				if( winCount >= areas[entryIndex].Value && areas[entryIndex].AreaNumber == areaIndex)
				{
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Returns the threshold of the first entry in list order that is above winCount, not the
	/// difference, or -1 when none is or there is no list. With thresholds 0, 5, 10 and winCount 5,
	/// it returns 10.
	/// </summary>
	public int GetNextAreaLeftWinCount(int winCount)
	{
	  if( m_AreaList != null )
	  {
	    AreaList.InnerClass[] areas = m_AreaList.Param;
	    AreaList.InnerClass next = areas.FirstOrDefault( c => c.Value > winCount );
	    if ( next != null ) return next.Value;
	  }
	  return -1;
	}

	/// <summary>
	/// avatorIndex is used directly as an array index, so it must lie within the avatar list. The
	/// avatar is unlocked once winCount reaches that entry's threshold.
	/// </summary>
	public	bool	GetAvator( int avatorIndex, int winCount )
	{
		if( m_AvatorList != null )
		{
			AvatorList.InnerClass[] avatars = m_AvatorList.Param;

			if( winCount >= avatars[avatorIndex].Value )
			{
				return( true );
			}
		}
		return( false );
	}
	
	/// <summary>
	/// Uses equality, so this is true only at the exact win count of the unlock; one win later it
	/// is false again while GetAvator stays true.
	/// </summary>
	public	bool	IsJustUnlockAvator( int avatorIndex, int winCount )
	{
		if( m_AvatorList != null )
		{
			AvatorList.InnerClass[] avatars = m_AvatorList.Param;
			
			if( winCount == avatars[avatorIndex].Value ){
				return( true );
			}
		}
		return( false );
	}
	// ここから下プラットフォーム固有処理
	private void Start ()
	{
		// When the inspector table is empty, Start leaves it unchanged.
		int	firstScore = 0;
		if( m_AddScoreTable.Length > 0 )
		{
			firstScore = m_AddScoreTable[0];
			m_AddScoreTable = null;
			// One slot per possible panel count from 0 up to the whole grid; with the default 7 by
			// 7 grid that is 50 entries.
			m_AddScoreTable = new int[ (int)(PanelLength.x * PanelLength.y)+1 ];
			for( int i = 1; i < m_AddScoreTable.Length; i++ )
			{
				// Slot i becomes i * 100, for example slot 5 is 500; this fixed 100 is used here,
				// not m_ScoreCoeffcient.
				m_AddScoreTable[i] = i * 100;
			}
			m_AddScoreTable[0] = firstScore;
		}
	}
}

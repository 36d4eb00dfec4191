/*
 * Spawns, moves and recycles the walking characters that throw obstacles into the puzzle. While
 * not paused, the routine in Exec runs each frame: ExecWait picks throwing, adding a reserved
 * character or waiting, ExecAddChara spawns at most one character per second, and ExecThrow turns
 * a puzzle item into an obstacle and has the first ready character throw at it. Characters come
 * from a pool with a parallel used-flag list of the same length. Reset pauses and pools
 * everything, so GameStart must follow before anything moves.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BattleCharaManager : MonoBehaviour {

	[SerializeField]
	private GameObject m_CharasRoot;
	[SerializeField]
	private GameObject m_BattleCharaPrefab;
	[SerializeField]
	private PlayerAvatar m_PlayerAvatar;
	[SerializeField]
	private GameObject m_GameUIRoot;
	[SerializeField]
	private int m_Dir = 1;

	private int m_RivalAvatarKind;
	private int m_PlayerAvatarKind;
	private Transform m_CacheTrans;
	private int m_Score;
	private int m_PlayerScore;
	private int m_RivalScore;
	private float m_PreAddTime;
	private int m_CharaReserve ;
	private List<BattleChara> m_CharaList = new List<BattleChara>();
	private List<BattleChara> m_CharaPool = new List<BattleChara>();
	/// <summary>
	/// Parallel to m_CharaPool: entry i tells whether pool entry i is in play.
	/// </summary>
	private List<bool> m_CharaUsed = new List<bool>() ;
	private int m_InitCharaPoolCount = 20 ;
	public System.Action Exec;
	/// <summary>
	/// Starts paused; only GameStart clears it.
	/// </summary>
	private bool m_IsPause = true;

	void Awake()
	{
		m_CacheTrans = transform;
		// Twenty instances are created up front and parked inactive as free.
		for(int i=0; i<m_InitCharaPoolCount ; i++)
		{
			BattleChara battleChara = InstantiateChara();
			PoolCharaInstance(battleChara);
		}
	}

	public void Update()
	{
		if(m_IsPause)
		{
			return;
		}
		if(Exec!=null)
		{
			Exec();
		}

	}

	public void Reset()
	{
		m_IsPause = true;
		m_CharaList.Clear();
		PoolAllCharaInstances();
		m_RivalScore = 0;
		m_PlayerScore = 0;
		m_CharaReserve = 0;
		m_PreAddTime = 0f;
		Exec = null;
	}

	public void GameStart()
	{
		m_IsPause = false;
		Exec = ExecWait;
	}

	public void SetAvatarKind(int playerIndex , int rivalIndex)
	{
		m_RivalAvatarKind = rivalIndex;
		// Only characters already in play are updated; new ones receive the kind in ExecAddChara.
		foreach(BattleChara b in m_CharaList)
		{
			b.SetAvatarKind(m_RivalAvatarKind);
		}
		m_PlayerAvatarKind = playerIndex;
	}

	public void AddCharaCount(int charaCount)
	{
		m_CharaReserve += charaCount;
	}
	private void ExecWait()
	{
		// The timer keeps counting down while waiting, so the next add can come as soon as a
		// second has passed since the previous one.
		m_PreAddTime -=Time.deltaTime;
		// A ready thrower takes priority over adding characters.
		if(SearchThrowable()!=null)
		{
			Exec = ExecThrow;
		}else if(m_CharaReserve>0)
		{
			Exec = ExecAddChara;
		}
		else
		{
			Exec = ExecWait;
		}

		// More than five characters in play turns on the player's emotion line.
		if(m_CharaList.Count>5)
		{
			m_PlayerAvatar.ShowEmoLine(true);
		}else
		{
			m_PlayerAvatar.ShowEmoLine(false);
		}
	}

	private void ExecThrow()
	{
		// All characters stop while a target is sought.
		foreach(BattleChara chara in m_CharaList)
		{
			chara.SetStateWait();
		}
		PuzzleItem targetPuzzleItem = Singleton<PuzzleGenerator>.GetInstance().ChangeToObstacle();
		// With no target, Exec stays ExecThrow and the characters stay stopped, so the search
		// repeats next frame.
		if(targetPuzzleItem == null)
		{
			return;
		}	


		BattleChara throwChara = SearchThrowable();
		if(throwChara!=null)
		{
			// The item gets the obstacle sprite only when the bomb lands.
			throwChara.PlayThrow(targetPuzzleItem,()=>{
				targetPuzzleItem.SetSprite(PuzzleKind.PANEL_OBSTACLE);
			});
			foreach(BattleChara chara in m_CharaList)
			{
				chara.SetStateMove();
			}
			Exec = ExecWait;
		}
	}

	private BattleChara SearchThrowable()
	{
		return m_CharaList.Where(chara=>chara.IsReadyThrow()).Select(chara=>chara).FirstOrDefault();
	}
	private void ExecAddChara()
	{
		if(m_CharaReserve<=0)
		{
			return;
		}
		m_PreAddTime -=Time.deltaTime;
		if(m_PreAddTime>0f)
		{
			return;
		}
		BattleChara _chara = GetCharaInstance();
		_chara.SetSize(0);
		_chara.SetAvatarKind(m_RivalAvatarKind);
		_chara.transform.localPosition = Vector3.zero;
		_chara.SetStateMove();
		// Leaving the stage removes the character from play and returns it to the pool.
		_chara.OnOutofStage = (_c)=>{
			m_CharaList.Remove(_c);
			PoolCharaInstance(_c);
		};
		// Reaching the throw point switches the manager to throwing; which character throws is
		// chosen again in ExecThrow.
		_chara.OnThrowPosition = (_c)=>{
			Exec = ExecThrow;
		};
		m_CharaList.Add(_chara);
		m_CharaReserve --;
		AlignCharas();
		// The next character appears at least one second later.
		m_PreAddTime=1f;
		Exec = ExecWait;
	}
	private void AlignCharas()
	{
		if(m_CharaList.Count==0)
		{
			return;
		}
		// Later-added characters get z nearer zero: with three in play, list entries 2, 1 and 0
		// get z -1, -2 and -3.
		float baseZ = -1f;
		int count = m_CharaList.Count;
		for(int i=0 ; i<count ;i++)
		{	
			BattleChara _c = m_CharaList[(count-1)-i];
			_c.transform.localPosition = new Vector3(_c.transform.localPosition.x,_c.transform.localPosition.y,baseZ - i);
		}
	}
	private BattleChara InstantiateChara()
	{
		GameObject newGo = Instantiate(m_BattleCharaPrefab) as GameObject;
		if(newGo ==null)
		{
			return null;
		}
		BattleChara returnChara = newGo.GetComponent<BattleChara>();
		if(returnChara == null)
		{
			return null;
		}
		ResetChara(returnChara);
		returnChara.gameObject.SetActive(true);
		m_CharaPool.Add(returnChara);
		// New instances are marked in use; pooling them in Awake flips the flag to free.
		m_CharaUsed.Add(true);
		return returnChara;
	}

	private BattleChara GetCharaInstance()
	{
		// Finds the first free slot; a new instance is made only when every slot is in use, and a
		// failed creation throws.
		for(int i=0 ; i<m_CharaUsed.Count ; i++)
		{
			if (!m_CharaUsed[i])
			{
				m_CharaUsed[i] = true;
				m_CharaPool[i].gameObject.SetActive(true);
				return m_CharaPool[i];
			}
		}
		BattleChara newChara = InstantiateChara();
		if(newChara == null)
			throw new System.Exception("A BattleChara instance has not been created.");
		return newChara;
	}

	private void PoolCharaInstance(BattleChara chara)
	{
		ResetChara(chara);
		chara.gameObject.SetActive(false);
		// A character not yet in the pool is added as free.
		int index = m_CharaPool.IndexOf(chara);
		if (index>=0)
		{
			m_CharaUsed[index] = false;
		}else
		{
			m_CharaPool.Add(chara);
			m_CharaUsed.Add(false);
		}
	}

	private void PoolAllCharaInstances()
	{
		for(int i=0 ; i<m_CharaUsed.Count ;i++)
		{
			ResetChara(m_CharaPool[i]);
			m_CharaPool[i].gameObject.SetActive(false);
			m_CharaUsed[i] = false;
		}
	}

	private void ResetChara(BattleChara chara)
	{
		chara.transform.parent = m_CharasRoot.transform;
		chara.Reset();
	}
}

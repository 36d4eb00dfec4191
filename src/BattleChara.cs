/*
 * A character that walks left each frame, throws a bomb at a puzzle item once past x = -100, then
 * runs on until it leaves the stage. Behaviour runs through the Exec delegate, which Update calls
 * every frame; SetStateMove picks walking or running from m_ThrowFlag, and SetStateWait halts
 * movement. Owners learn that a throw is possible through OnThrowPosition and that the character
 * is gone through OnOutofStage. Reset returns it to its initial pose, takes back its bomb and
 * clears the throw flag.
 */
using UnityEngine;

public class BattleChara : MonoBehaviour {

	public delegate void OutofStageEvent(BattleChara chara);
	public delegate void ThrowPositionEvent(BattleChara chara);

	[SerializeField]
	private exSprite m_Sprite;
	[SerializeField]
	private AttackBomb m_AttackBomb;

	private Transform m_CacheTrans;
	private float m_MoveSpeed = 80f;
	private bool m_ThrowFlag;

	public int AvatarKindIndex;
	public int SizeIndex;
	public System.Action Exec;
	public OutofStageEvent OnOutofStage;
	public ThrowPositionEvent OnThrowPosition;

	/// <summary>
	/// Indexed by SizeIndex, so sizes must lie in 0 to 3; index 2 scales the character to 1.8
	/// times.
	/// </summary>
	public static readonly float[] ScaleTable = new float[] {1f,1.4f,1.8f,2.2f};
	public static readonly int[] ScoreTable = new int[]{100000, 50000, 20000, 10000, 2000, -2000, -10000, -20000, -50000, -100000};
	public static readonly float[] ScoreRateTable = new float[]{5f,3f,2f,1.5f,1.2f,1f,0.83f,0.66f,0.5f,0.4f};
	public static readonly int SizeMax = 4;
	public static readonly int MergeLength = 5;

	void Awake()
	{
		m_CacheTrans = transform;
	}

	void Update()
	{
		if(Exec != null)
		{
			Exec();
		}
	}

	public void Reset()
	{
		m_CacheTrans.localPosition = Vector3.zero;
		m_CacheTrans.localScale = Vector3.one;
		m_Sprite.transform.localPosition = Vector3.zero;
		m_Sprite.transform.localScale = Vector3.one;
		m_AttackBomb.gameObject.SetActive(true);
		// Reparented here because a throw detaches the bomb from the character.
		m_AttackBomb.transform.parent = m_CacheTrans;
		m_AttackBomb.Reset();
		m_ThrowFlag = false;

		animation.Stop();
		// Only this character's own tweens are stopped.
		iTween.Stop(gameObject);
		iTween.Stop(m_Sprite.gameObject);
	}

	public void SetAvatarKind(int avatarIndex)
	{
		// Out-of-range kinds are clamped to the first or last valid kind.
		AvatarKindIndex = Mathf.Clamp(avatarIndex , 0 , GameParameter.AvatarKindLength-1);
		SetSprite(AvatarKindIndex);
	}

	public void SetSize(int sizeIndex , bool animate = false)
	{
		SizeIndex = sizeIndex;
		// The elastic ease overshoots before settling on the target scale.
		if(animate)
			iTween.ScaleTo(gameObject , iTween.Hash("scale" , Vector3.one *ScaleTable[SizeIndex] , "time" , 0.4f , "islocal" , true,"easetype",iTween.EaseType.easeOutElastic));
		else
			m_CacheTrans.localScale = Vector3.one *ScaleTable[SizeIndex];

	}

	public void PlayHitAway(System.Action callback = null)
	{
		animation.Stop();
		// Moves the sprite, not the root, 300 units up after a 0.5 s delay; the callback runs on
		// completion.
		iTween.MoveTo(m_Sprite.gameObject , iTween.Hash("position" , m_Sprite.transform.localPosition + Vector3.up*300f + Vector3.right*Random.Range(-10f,10f) ,"delay" , 0.5f,"time" , 0.5f , "islocal" , true,"oncomplete",(System.Action<Vector3>)(v=>{if(callback!=null){callback();}})));
	}

	public void SetStateWait()
	{
		Exec = null;
	}
	public void SetStateMove()
	{
		// After a throw the character runs off instead of walking toward the throw point.
		if(m_ThrowFlag)
		{
			animation.Play("BattleCharaRun");
			Exec = ExecMoveAway;
		}
		else
		{
			animation.Play("BattleChara");
			Exec = ExecMove;
		}
	}
	private void ExecMove()
	{
		m_CacheTrans.localPosition += Vector3.left * m_MoveSpeed*Time.deltaTime;
		// OnThrowPosition fires every frame while the character is ready, until a throw sets
		// m_ThrowFlag or Exec is changed.
		if(IsReadyThrow() && OnThrowPosition != null)
		{
			OnThrowPosition(this);
		}
	}
	public bool IsReadyThrow()
	{
		// Ready means past x = -100 locally and not yet thrown.
		return (m_CacheTrans.localPosition.x<-100f && !m_ThrowFlag);
	}
	public void PlayThrow(PuzzleItem targetItem , System.Action _complete = null)
	{
		animation.Stop();
		Vector3 targetPos = targetItem.transform.position;
		// Added with +=, so handlers would pile up, but the bomb's Reset clears them.
		m_AttackBomb.OnComplete+=(()=>{
			m_AttackBomb.gameObject.SetActive(false);
			m_AttackBomb.transform.parent = m_CacheTrans;
			if(_complete!=null)
			{
				_complete();
			}
		});
		// The bomb is set to local z = -120 before detaching, and EndPos keeps its resulting world
		// z, so it flies at a fixed depth.
		m_AttackBomb.transform.localPosition = new Vector3(m_AttackBomb.transform.localPosition.x,m_AttackBomb.transform.localPosition.y,-120f);
		m_AttackBomb.EndPos = new Vector3(targetPos.x,targetPos.y,m_AttackBomb.transform.position.z);
		// Detached so the walking character does not drag the flight along; the completion handler
		// reattaches it.
		m_AttackBomb.transform.parent = null;
		m_AttackBomb.PlayThrow();
		m_ThrowFlag = true;
	}
	
	private void ExecMoveAway()
	{
		m_CacheTrans.localPosition += Vector3.left * m_MoveSpeed*Time.deltaTime;
		// Past x = -400 the owner is told once, and clearing Exec stops further movement and
		// calls.
		if(m_CacheTrans.localPosition.x <-400f)
		{
			if(OnOutofStage != null)
			{
				OnOutofStage(this);
			}
			Exec =null;
		}
	}

	private void SetSprite(int index)
	{
		// Indexes outside 0 to 3 keep the default id.
		string colorId = "a";
		switch(index)
		{
					case 0:colorId = "c";break;
					case 1:colorId = "d";break;
					case 2:colorId = "e";break;
					case 3:colorId = "a";break;
		}
		string spriteStr = "panel_"+colorId+"_01";
		m_Sprite.SetSprite(m_Sprite.atlas , m_Sprite.atlas.GetIndexByName(spriteStr),false);
	}
}

/*
 * Animates a character that rises from a hidden spot, throws a bomb at a target, makes a rival
 * show damage and sinks back out of view. PlayAttack starts a coroutine, and attacks run one at a
 * time: a call made during an attack waits on m_Block until the running one ends. Phases are
 * sequenced by a local counter seq that iTween completion callbacks increment and the coroutine
 * polls. Reset stops all coroutines, clears the block count and hides the character again.
 */
using UnityEngine;
using System.Collections;

public class AttackChara : MonoBehaviour {

	[SerializeField]
	private exSprite m_Sprite;
	[SerializeField]
	private Transform m_SpriteTrans;
	[SerializeField]
	private Transform m_BombTrans;
	[SerializeField]
	private Transform m_TargetTrans;
	[SerializeField]
	private GameObject m_AttackParticlePrefab;
	[SerializeField]
	private RivalAvatar m_RivalAvatar;

	private Transform m_CacheTrans;
	private Vector3 m_HidePosition;
	private Vector3 m_UpPosition;
	private int m_Block;
	void Awake()
	{
		m_CacheTrans = transform;
		// The position set in the scene is the raised pose; the hidden pose is 220 units below it,
		// and the object starts hidden.
		m_UpPosition = m_CacheTrans.localPosition;
		m_HidePosition = m_CacheTrans.localPosition + (Vector3.down * 220f);
		m_CacheTrans.localPosition = m_HidePosition;
	}

	public void Reset()
	{
		StopAllCoroutines();
		m_Block = 0;
		m_CacheTrans.localPosition = m_HidePosition;

	}

	public void PlayAttack()
	{
		StartCoroutine("IE_PlayAttack");
	}

	private IEnumerator IE_PlayAttack()
	{
		// Waiting attacks poll each frame; the first to resume increments m_Block, so any other
		// waiting one keeps waiting.
		while(m_Block>0)
		{
			yield return null;
		}
		m_Block++;
		int seq = 0;
		// Each attack starts from a slightly different horizontal spot, up to 10 units either side
		// of the hidden position.
		m_CacheTrans.localPosition = m_HidePosition + Vector3.right*Random.Range(-10f,10f);
		m_BombTrans.gameObject.SetActive(true);
		m_BombTrans.position = m_SpriteTrans.position + (Vector3.up*65f)+(Vector3.back*2);
		Vector3 endPosition = new Vector3( m_CacheTrans.localPosition.x, m_UpPosition.y, m_CacheTrans.localPosition.z);
		iTween.MoveTo(m_CacheTrans.gameObject, iTween.Hash(
			"position" , endPosition ,
			"time" , 0.2f ,
			"islocal" , true,
			"easetype",iTween.EaseType.easeOutQuad,
			"oncomplete",(System.Action<Vector3>)(v=>{seq++;})
		));

		// Waits for the rise tween to finish, which sets seq to 1.
		while(true)
		{
			if(seq>0)
			{
				break;
			}
			yield return new WaitForEndOfFrame();
		}

		// Squash then spring back; this pair of tweens does not touch seq.
		iTween.ScaleTo(m_SpriteTrans.gameObject,iTween.Hash(
			"scale" , new Vector3(1.1f,0.6f,1f) ,
			"time" , 0.3f ,
			"islocal" , true,
			"easetype",iTween.EaseType.easeOutQuad,
			"oncomplete",(System.Action<Vector3>)(v=>{

			iTween.ScaleTo(m_SpriteTrans.gameObject,iTween.Hash(
				"scale" , new Vector3(1f,1f,1f) ,
				"time" , 0.1f ,
				"islocal" , true,
				"easetype",iTween.EaseType.easeOutBack,
				"oncomplete",(System.Action<Vector3>)(v2=>{})
				));
		})
		));

		// Captured now, so the bomb lands 50 units below where the target is at this moment; the
		// second bomb leg has no islocal, so it moves in world space.
		Vector3 endBombPosition = new Vector3(m_TargetTrans.position.x , m_TargetTrans.position.y - 50f , m_BombTrans.position.z);
		// The bomb first dips 24 units locally, then flies to the target; the landing callback
		// adds one to seq and pulses the target.
		iTween.MoveTo(m_BombTrans.gameObject,iTween.Hash(
			"position" , m_BombTrans.localPosition + Vector3.down*24f,
			"time" , 0.3f ,
			"islocal" , true,
			"easetype",iTween.EaseType.easeOutQuad,
			"oncomplete",(System.Action<Vector3>)(v=>{
				iTween.MoveTo(m_BombTrans.gameObject,iTween.Hash(
					"position" , endBombPosition,
					"time" , 0.5f ,
					"easetype",iTween.EaseType.easeOutQuad,
					"oncomplete",(System.Action<Vector3>)(v2=>{
						seq++;
						iTween.PunchScale(m_TargetTrans.gameObject,iTween.Hash("amount" , Vector3.one *0.2f , "time" , 0.8f,"islocal",true));
					})
				));
			})
		));

		// The sinking tween waits 0.5 s, so it overlaps the bomb flight; its completion also adds
		// one to seq.
		Vector3 hidePosition = new Vector3( m_CacheTrans.localPosition.x, m_HidePosition.y, m_CacheTrans.localPosition.z);
		iTween.MoveTo(m_CacheTrans.gameObject, iTween.Hash(
			"position" , hidePosition ,
			"delay" , 0.5f ,
			"time" , 1f ,
			"islocal" , true,
			"easetype",iTween.EaseType.easeInOutQuad,
			"onstart",(System.Action<Vector3>)(v=>{
				App.Sound.PlaySE("JUMP");
			}),
			"oncomplete",(System.Action<Vector3>)(v=>{seq++;})
		));

		// The particle is spawned by a separate coroutine after 0.65 s, in front of and below the
		// target, independently of seq.
		StartCoroutine(CallParticle(m_TargetTrans.position+(Vector3.back*20)+(Vector3.down*60),0.65f));
		// seq above 1 means either the bomb has landed or the character has sunk, whichever of
		// those two completes first.
		while(true)
		{
			if(seq>1)
			{
				break;
			}
			yield return new WaitForEndOfFrame();
		}

		m_RivalAvatar.ShowDamage(0.5f);
		m_BombTrans.gameObject.SetActive(false);

		// seq above 2 waits for the other of those two tweens before the block is released.
		while(true)
		{
			if(seq>2)
			{
				break;
			}
			yield return new WaitForEndOfFrame();
		}

		m_Block--;
	}

	public void SetSprite(int index)
	{
		// Indexes outside 0 to 3 keep the default id.
		string colorId = "a";
		switch(index)
		{
			case 0:colorId = "r";break;
			case 1:colorId = "g";break;
			case 2:colorId = "y";break;
			case 3:colorId = "p";break;
		}
		string avatarStr = "neko_rocket_"+colorId;
		m_Sprite.SetSprite(m_Sprite.atlas,m_Sprite.atlas.GetIndexByName(avatarStr),false);
	}

	/// <summary>
	/// Delayed variant; the call inside resolves to the non-iterator overload, which spawns at
	/// once.
	/// </summary>
	public IEnumerator CallParticle(Vector3 iPos,float delay)
	{
		yield return new WaitForSeconds(delay);
		CallParticle(iPos);
	}

	public void CallParticle(Vector3 iPos)
	{
		Instantiate(m_AttackParticlePrefab,iPos,Quaternion.identity);
	}
}

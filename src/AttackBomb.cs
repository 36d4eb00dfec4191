/*
 * Moves an object along a ballistic arc from its current world position to EndPos, then raises
 * OnComplete once. Reset must run before PlayThrow, because Reset caches the transform that
 * PlayThrow reads.
 */
using UnityEngine;

public class AttackBomb : MonoBehaviour {
	public delegate void CompleteEvent();
	public event CompleteEvent OnComplete;

	public Vector3 V0;
	public Vector3 StartPos;
	public Vector3 EndPos;
	public float ZOffset;
	public Quaternion StartRotation;
	public float T;
	public float EndT;
	public bool MoveFlag;
	public Vector3 G = Vector3.down * 9.8f;
	public Vector3 InitPosition = Vector3.zero;

	private Transform m_CacheTrans;
	public void Reset()
	{
		if(m_CacheTrans == null)
		{
			m_CacheTrans = transform;
		}
		m_CacheTrans.localPosition = InitPosition;
		m_CacheTrans.localScale = Vector3.one;
		m_CacheTrans.localRotation = Quaternion.identity;
		OnComplete = null;
		MoveFlag = false;
		T = 0f;
		StartPos = Vector3.zero;
		StartRotation = Quaternion.identity;
		ZOffset = 0f;
	}
	public void PlayThrow()
	{
		MoveFlag = true;
		StartPos = m_CacheTrans.position;
		StartRotation = m_CacheTrans.rotation;
		T=0f;
		// Solves StartPos.y + V0.y*T + G.y*T*T/2 = EndPos.y for the later root, with G.y negative;
		// e.g. V0.y=0, StartPos.y=4.9, EndPos.y=0, G.y=-9.8 gives EndT = (0 - sqrt(96.04)) / -9.8
		// = 1.
		EndT = (-V0.y-Mathf.Sqrt(V0.y*V0.y-2*(G.y)*(StartPos.y-EndPos.y)))/G.y;
	}
	void Update () {
		if(!MoveFlag) return;

		// The step that first pushes T past EndT still places the object, so completion is
		// reported on the following frame.
		if(T>EndT){
			MoveFlag = false;
			if(OnComplete!=null)
			{
				OnComplete();
			}
			return ;
		}
		T += Time.deltaTime;
		float Y = 0.5f*G.y*(T*T)+V0.y*T+StartPos.y;
		// X advances linearly with time while Y follows the parabola, and rotation eases toward
		// identity over the same fraction T/EndT.
		float X = StartPos.x+(EndPos.x-StartPos.x)*(T/EndT);
		m_CacheTrans.position = new Vector3 (X, Y, ZOffset+StartPos.z);
		m_CacheTrans.rotation = Quaternion.Lerp(StartRotation,Quaternion.identity,T/EndT);

	}


}

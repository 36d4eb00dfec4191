/*
 * Waits delay seconds, then sends invokeMethod as a message to targetObject, skipping the send
 * when the target is null or the name is empty.
 */
using UnityEngine;
using System.Collections;

public class TargetInvoke : MonoBehaviour {

	public GameObject			targetObject;
	public string				invokeMethod;			
	public float				delay;

	void InvokeTargetMethod () {
		StartCoroutine(TargetSendMessage( delay ));
	}
	
	IEnumerator TargetSendMessage ( float iDelay ) {
		yield return new WaitForSeconds( iDelay );
		if ( targetObject != null && invokeMethod.Length > 0 ) {
			targetObject.SendMessage( invokeMethod );
		}
	}
}

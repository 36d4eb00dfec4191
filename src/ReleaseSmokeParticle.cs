/*
 * Smoke effect that destroys its own GameObject two seconds after Start, and can recolor every
 * child legacy particle animator to one solid color.
 */
using UnityEngine;
using System.Collections;

public class ReleaseSmokeParticle : MonoBehaviour
{
    IEnumerator Start()
	{
		yield return new WaitForSeconds( 2f );
		
		Destroy( gameObject );
	}
	
	public void SetColor( Color color )
	{
		ParticleAnimator[] animArray = GetComponentsInChildren<ParticleAnimator>();
		
		Color[] colorArray = new Color[ 5 ];
		
		foreach( var anim in animArray )
		{
			for( int i = 0; i < anim.colorAnimation.Length; i++ )
			{
				colorArray[ i ] = color;
			}
			anim.colorAnimation = colorArray;
			anim.doesAnimateColor = true;
		}
	}
}

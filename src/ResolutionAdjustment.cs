/*
 * Once, on Start, scales this object uniformly by the screen's aspect ratio relative to
 * Property.screen, capped at 1.05, then removes the script.
 */
using UnityEngine;

public class ResolutionAdjustment : MonoBehaviour
{
	void Start()
	{
		var pScreen = Property.screen;
		var pTransScale = new Vector3( 1f, 1f, 1f );
		
		// Example: a 2:1 screen against a 16:9 reference gives 1.125, which is then capped to
		// 1.05.
		float scaleX = ((float)Screen.width / Screen.height) / (pScreen.x / pScreen.y );
		
		// 超えたら上限の値にする
		if( scaleX > 1.05f )	scaleX = 1.05f;
		
		pTransScale.x = scaleX;
		pTransScale.y = scaleX;
		
		transform.localScale = pTransScale;
		
		// 今の処更新しないので、スクリプト削除する
		Destroy( this );
	}
	
	void Update()
	{
	
	}
}

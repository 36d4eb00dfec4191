/*
 * UILabel subclass that exposes itself through Label and sets text through SetText; its Awake only
 * stores itself and does not run the base Awake.
 */
using UnityEngine;

public class UILabelWrap : UILabel
{
	UILabel m_ThisComponent = null;
	
	public UILabel Label	{	get	{	return	m_ThisComponent;	}	}
	
	protected override void Awake()
	{
		m_ThisComponent = this;
	}

	public void SetText( string iText )
	{
		text = iText;
	}
}

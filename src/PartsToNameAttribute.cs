/*
 * Property attribute carrying a PanelParts key and a text value, both settable through its
 * constructors.
 */
using UnityEngine;

[System.Serializable] public class PartsToNameAttribute : PropertyAttribute
{
	public PanelParts	selectedKey;
	public string		inputValue;

	public PartsToNameAttribute()
	{
		// With no arguments, the key defaults to DEFAULT_HEAD and the value to empty text.
		selectedKey	= PanelParts.DEFAULT_HEAD;
		inputValue	= "";
	}

	public PartsToNameAttribute( PanelParts selectKey, string selectValue )
	{
		selectedKey	= selectKey;
		inputValue 	= selectValue;
	}
}

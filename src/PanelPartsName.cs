/*
 * Serializable pair of a panel part and the texture-name column that
 * GameParameter.GetPanelTexNameParts returns for it.
 */
using System;

[System.Serializable]
public class PanelPartsName
{
	public PanelParts	parts;
	public string		column;
}

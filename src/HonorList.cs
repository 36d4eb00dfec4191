/*
 * Serialized table of honor titles, where each entry pairs a Message.Game_msg member name with a
 * win-count threshold, read by GameParameter.GetHonor.
 */
using System;
using UnityEngine;

public class HonorList : DataClassBase
{
	[System.Serializable]
	public class InnerClass
	{
		/// <summary>
		/// Must be a member name of Message.Game_msg, because GetHonor parses it with Enum.Parse.
		/// </summary>
		[SerializeField] private string m_Key = string.Empty;
		[SerializeField] private int m_Value;

		public string Key		{ get { return( m_Key ); } set { m_Key = value; } }
		public int	Value		{	get	{ return( m_Value ); }	set { m_Value = value; } }
	}

	[SerializeField] private  InnerClass[]	m_Param;
	public	InnerClass[]	Param		{	get	{ return( m_Param ); }	}
}

/*
 * Serializable data holding an array of integer entries, exposed through Param while each entry's
 * Value stays writable.
 */
using UnityEngine;
public class AvatorList:DataClassBase {


	[System.Serializable]
	public class InnerClass
	{
		[SerializeField]
		private int m_Value;
		public int Value
		{
			get{return m_Value;}
			set{m_Value = value;}
		}
	};
	
	[SerializeField]
	private InnerClass[] m_Param;
	public InnerClass[] Param{get{return m_Param;}}
	
}

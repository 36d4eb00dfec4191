/*
 * Serializable data holding an array of entries, each pairing an integer value with an area
 * number; the array is exposed through Param, whose entries stay writable.
 */
using UnityEngine;

public class AreaList :DataClassBase{



	[System.Serializable]
	public class InnerClass
	{
		[SerializeField]
		private int m_Value;
		/// <summary>
		/// Newly created entries start with an area number of -1 until one is set.
		/// </summary>
		[SerializeField]
		private int m_AreaNumber=-1;
		public int AreaNumber
		{
			get{return m_AreaNumber;}
			set{m_AreaNumber = value;}
		}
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

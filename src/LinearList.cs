using UnityEngine;
using System.Collections;

/// <summary>
/// Add replaces the head instead of linking a cell, so enumeration yields at most the last added
/// value.
/// </summary>
public class LinearList<T> : IEnumerable
{

	#region [ Property ]
	
	public delegate void OnEvent();
	
	private class Cell
	{
		public T state = default( T );
		public event OnEvent OnInit;
		public event OnEvent OnExec;
		public event OnEvent OnEnd;

		public Cell next;


		public Cell( T iState, OnEvent iInitEnevt, OnEvent iExecEvent, OnEvent iEndEvent )
		{
			this.state = iState;
			OnInit = iInitEnevt;
			OnExec = iExecEvent;
			OnEnd  = iEndEvent;
		}
	}
	
	public class State : IEnumerator
	{
		private LinearList<T> list;
		private Cell current;
		public State( LinearList<T> list )
		{
			this.list		= list;
			this.current	= null;
		}
		
		public object Current { 
			// Returns the private Cell, not the stored T value.
			get { return( current ); }
		}
		
		public bool MoveNext(){
			// A null current means before the start, so the first call moves to the head.
			if( this.current == null ){
				this.current = this.list.head;
			}else{
				this.current = this.current.next;
			}
			
			if( this.current == null ){
				return( false );
			}
			return( true );
		}

		public void Reset(){
			this.current = null;
		}
	}
	
	#endregion
	
	//---------------------------------------------------
	//	プライベート変数
	//---------------------------------------------------
	#region [ Private ]
	
	private Cell head;
	
	#endregion .
	
	#region [ Public ]
	
	public LinearList()
	{
		head = null;
	}
	
	public void Add( T value )
	{
		head = new Cell( value, null, null, null );
	}

	#endregion

	#region [ IEnumerator member ]
	
	public IEnumerator GetEnumerator()
	{
		return new State( this );
	}

	#endregion
}

/*
 * Keeps values in a singly linked list from head, enumerated by the nested State class following
 * each next link.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Add links a cell after the last one, so enumeration yields the values in the order added.
/// </summary>
public class LinearList<T> : IEnumerable
{

	#region [ Property ]
	
	public delegate void OnEvent();
	
	private class Cell
	{
		public T state = default( T );
		/// <summary>
		/// Add passes null for all three events, so cells created there carry no handlers.
		/// </summary>
		public event OnEvent OnInit;
		public event OnEvent OnExec;
		public event OnEvent OnEnd;

		public Cell next;


		public Cell( T iState, OnEvent iInitEvent, OnEvent iExecEvent, OnEvent iEndEvent )
		{
			this.state = iState;
			OnInit = iInitEvent;
			OnExec = iExecEvent;
			OnEnd  = iEndEvent;
		}
	}
	
	public class State : IEnumerator
	{
		private LinearList<T> list;
		private Cell current;
		/// <summary>
		/// Starts with no current cell; the first MoveNext moves to head.
		/// </summary>
		public State( LinearList<T> list )
		{
			this.list		= list;
			this.current	= null;
		}
		
		public object Current { 
			// Reads the current cell's state, so it is only valid after MoveNext has returned
			// true.
			get { return( current.state ); }
		}
		
		/// <summary>
		/// After MoveNext has returned false, current is null again, so another call starts over
		/// from head.
		/// </summary>
		public bool MoveNext(){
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
		// Add walks from head to the last cell on every call, so the time per add grows with the
		// list length.
		Cell cell = new Cell( value, null, null, null );
		if( head == null ){
			head = cell;
			return;
		}
		Cell last = head;
		while( last.next != null ){
			last = last.next;
		}
		last.next = cell;
	}

	#endregion

	#region [ IEnumerator member ]
	
	public IEnumerator GetEnumerator()
	{
		return new State( this );
	}

	#endregion
}

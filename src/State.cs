using UnityEngine;

/// <summary>
/// A state of the application; the state machine enables it while it is current.
/// </summary>
public class State<T> : MonoBehaviour
{
	protected ApplicationManager App { get { return ApplicationManager.GetInstance(); } }

	public virtual void OnEnter()
	{
	}

	public virtual void OnExit()
	{
	}
}

/// <summary>
/// A state that shows one panel while it is current.
/// </summary>
public abstract class AppStatePanel : State<ApplicationManager>
{
	protected abstract UIController Panel { get; }

	/// <summary>
	/// State enter
	/// </summary>
	public override void OnEnter()
	{
		Panel.Open();
	}

	/// <summary>
	/// State exit
	/// </summary>
	public override void OnExit()
	{
		Panel.Close();
	}
}

public partial class UIController
{
	/// <summary>
	/// Read from ApplicationManager.GetInstance on every access rather than cached.
	/// </summary>
	protected ApplicationManager App { get { return ApplicationManager.GetInstance(); } }
}

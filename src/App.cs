/// <summary>
/// Static access to the application services, for scripts that are not UI controllers or states.
/// </summary>
public static class App
{
	public static UIManager UI { get { return ApplicationManager.GetInstance().UI; } }

	public static SoundManager Sound { get { return ApplicationManager.GetInstance().Sound; } }

	public static AppStateMachine State { get { return ApplicationManager.GetInstance().State; } }

	public static GameControllerBase GameControl { get { return ApplicationManager.GetInstance().GameControl; } }
}

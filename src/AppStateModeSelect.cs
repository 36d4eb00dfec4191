/// <summary>
/// アプリ内モード選択状態
/// </summary>
public class AppStateModeSelect : AppStatePanel
{
	/// <summary>
	/// Opened when this state is entered and closed when it is left.
	/// </summary>
	protected override UIController Panel { get { return App.UI.ModeSelect; } }
}

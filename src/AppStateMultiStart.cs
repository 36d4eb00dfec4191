/// <summary>
/// アプリ内対戦開始状態
/// </summary>
public class AppStateMultiStart : AppStatePanel
{
	/// <summary>
	/// The versus panel, filled with both players by BattleManager before this state starts.
	/// </summary>
	protected override UIController Panel { get { return App.UI.MultiStart; } }
}

/// <summary>
/// アプリ内ランキング表示状態
/// </summary>
public class AppStateRanking : AppStatePanel
{
	/// <summary>
	/// The ranking panel, opened when this state is entered and closed when left.
	/// </summary>
	protected override UIController Panel { get { return App.UI.Ranking; } }
}

/// <summary>
/// アプリ内メニュー表示状態
/// </summary>
public class AppStateMenu : AppStatePanel
{
	protected override UIController Panel { get { return App.UI.Menu; } }
}

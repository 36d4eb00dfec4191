/// <summary>
/// アプリ内対戦結果状態
/// </summary>
public class AppStateMultiResult : AppStatePanel
{
	protected override UIController Panel { get { return App.UI.MultiResult; } }

	/// <summary>
	/// State enter: the stamps that covered the battle are taken away over the result
	/// </summary>
	public override void OnEnter()
	{
		base.OnEnter();
		App.UI.NikuIn();
	}
}

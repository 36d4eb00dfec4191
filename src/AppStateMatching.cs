/// <summary>
/// アプリ内マッチング状態
/// </summary>
public class AppStateMatching : AppStatePanel
{
	protected override UIController Panel { get { return App.UI.Matching; } }

	/// <summary>
	/// State enter: the matching screen, and the match search
	/// </summary>
	public override void OnEnter()
	{
		base.OnEnter();
		BattleManager.GetInstance().StartMatching();
	}
}

using UnityEngine;

/// <summary>
/// アプリ内マップメニュー表示状態
/// </summary>
public class AppStateMapMenu : State<ApplicationManager>
{
    /// <summary>
    /// State enter
    /// </summary>
    public override void OnEnter()
    {
        // MapMenu may be absent, so Open and Close are both guarded.
        if (App.UI.MapMenu != null)
        {
            // Map Menu 表示
            App.UI.MapMenu.Open();
        }
    }
	   
	/// <summary>
	/// State exit
	/// </summary>
	public override void OnExit()
	{
        if (App.UI.MapMenu != null)
        {
            // Map Menu 終了
            App.UI.MapMenu.Close();
        }
    }
}

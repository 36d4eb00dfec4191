/*
 * Screen that places its title button near the bottom of the UI root when opened and returns the
 * app to the menu state when closed.
 */
using UnityEngine;

public class UIFortuneTelling : UIController
{
	[SerializeField]
	private UIButton m_ToTitleButton;

	[SerializeField]
	private UISprite m_BackgroundSprite;

	public override void Open()
	{
		base.Open();
		// Puts the button 20% of the height above the bottom edge. For example, with manualHeight
		// 960 the y is -(480 - 192) = -288.
		float localY = -(base.Root.manualHeight / 2f - base.Root.manualHeight * 0.2f);
		this.m_ToTitleButton.transform.localPosition = new Vector3(this.m_ToTitleButton.transform.localPosition.x, localY, this.m_ToTitleButton.transform.localPosition.z);
	}

	public override void Close()
	{
		base.Close();
	}

	private void OnPushClose()
	{
		this.App.State.Change(ApplicationManager.STATE.MENU);
	}
}

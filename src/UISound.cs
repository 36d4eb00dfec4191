/*
 * Toggles the switches in the save data, stores them at once and refreshes the labels.
 */
using UnityEngine;

/// <summary>
/// The BGM and SE switches, kept in the save data.
/// </summary>
public class UISound : UIController
{
	[SerializeField] private UILabel m_BGMLabel;
	[SerializeField] private UILabel m_SELabel;

	protected override void OnEnter()
	{
		m_BGMLabel.text = SaveData.SystemSaveData.BGM ? "ON" : "OFF";
		m_SELabel.text = SaveData.SystemSaveData.SE ? "ON" : "OFF";
	}

	private void OnPushBGM()
	{
		SaveData.SystemSaveData.BGM = !SaveData.SystemSaveData.BGM;
		// Runs after the flip, so music that was playing is started again when switched on.
		App.Sound.ApplySwitches();
		SaveData.Save();
		// Reused to redraw the ON/OFF labels.
		OnEnter();
	}

	private void OnPushSE()
	{
		SaveData.SystemSaveData.SE = !SaveData.SystemSaveData.SE;
		SaveData.Save();
		OnEnter();
	}

	private void OnPushClose()
	{
		Close();
	}
}

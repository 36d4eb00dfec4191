/*
 * Map menu panel: Awake places the map prefab under its "MapPanel Locator" child; each entry
 * starts the lobby music, fades in and runs the map's unlock pass with dialogs and animation, and
 * back fades out to mode select.
 */
using UnityEngine;

public class UIMapMenu : UIController {

	GameObject m_MapPanelLocator;
	UIMap m_Map;

	[SerializeField] GameObject m_PanelMapPrefab;

	protected override void OnEnter()
	{
		App.Sound.FadeBGM ("LOBBY", 1f, SoundManager.SOUND_KIND.BGM_00);
		App.UI.FadeIn();
		m_Map.UpdateUnlock(true, true);
	}

	protected override void OnExit()
	{
		App.Sound.StopBGM(string.Empty, 0, SoundManager.SOUND_KIND.BGM_00);
	}

	void Awake()
	{
		Transform root = this.transform;
		Transform t = root.FindChild ("MapPanel Locator");
		if (t != null) {
			m_MapPanelLocator = t.gameObject;
		}

		// マップを作る
		if (m_MapPanelLocator != null) {
			GameObject map_panel = NGUITools.AddChild (m_MapPanelLocator, m_PanelMapPrefab);
			if (map_panel != null) {
				NGUITools.SetActive(map_panel, true);
				// OnEnter relies on m_Map set here.
				m_Map = map_panel.GetComponent<UIMap>();
			}
		}
	}

	#region Sequence

	private void OnPushBack ()
	{
		OnButtonPush(() => {
			App.UI.FadeOut (() => { 
				App.State.Change(ApplicationManager.STATE.MODESELECT);
			});
		});
	}

	#endregion Sequence
}

/*
 * Opens with an empty list and the player's name and local high score. It then sends the ranking
 * value to the server in a coroutine and, once the reply comes back, lists one line per entry.
 * When offline, on an HTTP error or on a reply that is not a JSON object, it shows a dialog and
 * goes back to the menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Posts the player's ranking value and shows the top entries and the player's own line.
/// </summary>
public class UIRanking : UIController
{
	[SerializeField] private UILabel m_List;
	[SerializeField] private UILabel m_MyScore;

	protected override void OnEnter()
	{
		m_List.text = string.Empty;
		m_MyScore.text = SaveData.SystemSaveData.UserName + " " + App.GameControl.MyHighScore;
		App.UI.FadeIn(null, 1f);
		StartCoroutine(Request());
	}

	private IEnumerator Request()
	{
		WWW www = null;
		if (Native.IsConnectedNetwork())
		{
			// The user name is escaped for the query, but RankingSendData is appended as it is.
			www = new WWW(Property.ApiUrl + "ranking?app=" + Property.BundleIdentifier + "&name=" + Uri.EscapeDataString(SaveData.SystemSaveData.UserName) + "&value=" + App.GameControl.RankingSendData);
			yield return www;
		}
		// www stays null when offline, so all three failures reach the same dialog below.
		IDictionary json = www == null || www.error != null ? null : MiniJSON.Json.Deserialize(www.text) as IDictionary;
		if (json == null)
		{
			Native.ShowMessage(
				  App.UI.GetCommonMessage(Message.Common_msg.RANKING_NETWORK_ERROR_TITLE)
				, App.UI.GetCommonMessage(Message.Common_msg.RANKING_NETWORK_ERROR_MESSAGE)
				, App.UI.GetCommonMessage(Message.Common_msg.RANKING_USER_NAME_ERROR_BUTTONCAPTION)
			);
			// Returns to the menu through the same fade sequence as the back button.
			OnPushBack();
			yield break;
		}
		List<string> lines = new List<string>();
		// For example, {"rank":1,"name":"A","value":120} yields "1. A " followed by
		// RankingText(120). Convert.ToInt32 accepts the long that MiniJSON yields for whole
		// numbers.
		foreach (IDictionary entry in (IList)json["ranking"])
		{
			lines.Add(entry["rank"] + ". " + entry["name"] + " " + App.GameControl.RankingText(Convert.ToInt32(entry["value"])));
		}
		m_List.text = string.Join("\n", lines);
	}

	private void OnPushBack()
	{
		OnButtonPush(() => {
			App.UI.FadeOut(() => {
				App.State.Change(ApplicationManager.STATE.MENU);
				App.UI.FadeIn(null, 1f);
			});
		});
	}
}

using System;
using UnityEngine;

/// <summary>
/// Asks for the user name before the ranking or the online game; OK with an empty name shows the error.
/// </summary>
public class UIRegisterRanking : UIController
{
	[SerializeField] private UIInput m_NameInput;

	private Action m_OnOK;
	private Action m_OnCancel;

	public void SetActionPushOKButton(Action action)
	{
		m_OnOK = action;
	}

	public void SetActionPushCancelButton(Action action)
	{
		m_OnCancel = action;
	}

	private void OnPushOK()
	{
		string name = m_NameInput.text.Trim();
		if (name.Length == 0)
		{
			Native.ShowMessage(
				  App.UI.GetCommonMessage(Message.Common_msg.RANKING_USER_NAME_ERROR_TITLE)
				, App.UI.GetCommonMessage(Message.Common_msg.RANKING_USER_NAME_ERROR_MESSAGE)
				, App.UI.GetCommonMessage(Message.Common_msg.RANKING_USER_NAME_ERROR_BUTTONCAPTION)
			);
			return;
		}
		SaveData.SystemSaveData.UserName = name;
		SaveData.Save();
		Close();
		if (m_OnOK != null)
		{
			m_OnOK();
		}
	}

	private void OnPushCancel()
	{
		Close();
		if (m_OnCancel != null)
		{
			m_OnCancel();
		}
	}
}

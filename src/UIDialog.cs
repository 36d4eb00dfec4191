/*
 * Modal dialog with OK, Yes/No or no-button layouts that pops in with a scale tween. Each Show
 * method opens the dialog, stores an optional callback and picks which buttons are visible. The
 * button handlers record the choice and call Close. Close clears both stored callbacks and then
 * invokes them with the recorded choice.
 */
using UnityEngine;

public class UIDialog : UIController
{
	private OnPressedOK actionOnOK;

	private OnPressedYesNo actionOnYesNo;

	[SerializeField]
	private GameObject m_ScaleObject;

	[SerializeField]
	private UIPanel m_CommonPanel;

	private DIALOG_BUTTON m_SelectedButton;

	[SerializeField]
	private GameObject m_ButtonOK;

	[SerializeField]
	private GameObject m_ButtonYes;

	[SerializeField]
	private GameObject m_ButtonNo;

	[SerializeField]
	private GameObject m_ButtonBack;

	[SerializeField]
	private UILabel m_CommonMessage;

	private void Start()
	{
	}

	public override void Open()
	{
		base.Open();
		// The choice is reset so that a dialog closed without a button press reports NONE to a
		// Yes/No callback.
		this.m_SelectedButton = DIALOG_BUTTON.NONE;
		// The dialog scales from 0.1 to full size over 0.3 s, ignoring time scale, so it animates
		// even when time scale is zero.
		this.m_ScaleObject.transform.localScale = new Vector3(0.1f, 0.1f, 1f);
		iTween.ScaleTo(this.m_ScaleObject, iTween.Hash(new object[]
		{
			"x",
			1f,
			"y",
			1f,
			"time",
			0.3f,
			"islocal",
			true,
			"ignoretimescale",
			true
		}));
	}

	public override void Close()
	{
		// The callbacks are copied and cleared before being invoked, so a callback that opens a
		// new dialog can store its own callback without it being wiped.
		OnPressedOK onOK = this.actionOnOK;
		OnPressedYesNo onYesNo = this.actionOnYesNo;
		this.actionOnOK = null;
		this.actionOnYesNo = null;
		base.Close();
		this.ButtonLock = false;
		// The OK callback runs only after an OK press, but the Yes/No callback runs on every
		// close, including NONE.
		if (onOK != null && this.m_SelectedButton == DIALOG_BUTTON.OK)
		{
			onOK();
		}
		if (onYesNo != null)
		{
			onYesNo(this.m_SelectedButton);
		}
	}

	private void OnPushNo()
	{
		this.m_SelectedButton = DIALOG_BUTTON.NO;
		this.Close();
	}

	private void OnPushYes()
	{
		this.m_SelectedButton = DIALOG_BUTTON.YES;
		this.Close();
	}

	private void OnPushOK()
	{
		this.m_SelectedButton = DIALOG_BUTTON.OK;
		this.Close();
	}

	private void OnPushClose()
	{
		base.OnButtonPush(delegate
		{
			// Shrinks back to 0.1 and then calls Close by message on this object. The button lock
			// stops a second tap from starting another tween, and Close clears the lock.
			iTween.ScaleTo(this.m_ScaleObject, iTween.Hash(new object[]
			{
				"x",
				0.1f,
				"y",
				0.1f,
				"time",
				0.3f,
				"islocal",
				true,
				"oncomplete",
				"Close",
				"oncompletetarget",
				base.gameObject,
				"ignoretimescale",
				true
			}));
		});
	}

	public void ShowOK(string message, OnPressedOK onOK = null)
	{
		this.Open();
		// A null onOK leaves any stored callback in place rather than clearing it.
		if (onOK != null)
		{
			this.actionOnOK = onOK;
		}
		this.m_CommonPanel.gameObject.SetActive(true);
		this.m_CommonMessage.text = message;
		this.m_ButtonYes.SetActive(false);
		this.m_ButtonNo.SetActive(false);
		this.m_ButtonOK.SetActive(true);
	}

	public void ShowYesNo(string message, OnPressedYesNo onYesNo = null)
	{
		this.Open();
		if (onYesNo != null)
		{
			this.actionOnYesNo = onYesNo;
		}
		this.m_CommonPanel.gameObject.SetActive(true);
		this.m_CommonMessage.text = message;
		this.m_ButtonYes.SetActive(true);
		this.m_ButtonNo.SetActive(true);
		this.m_ButtonOK.SetActive(false);
	}

	/// <summary>
	/// With no buttons shown, the dialog closes only through another handler or a Close call from
	/// code.
	/// </summary>
	public void ShowMessage(string message)
	{
		this.Open();
		this.m_CommonPanel.gameObject.SetActive(true);
		this.m_CommonMessage.text = message;
		this.m_ButtonYes.SetActive(false);
		this.m_ButtonNo.SetActive(false);
		this.m_ButtonOK.SetActive(false);
	}
}

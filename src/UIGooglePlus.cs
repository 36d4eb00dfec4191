/*
 * Google+ panel whose buttons follow the native connection state, which is polled in Open and
 * every frame in Update. In normal mode it shows the share, sign-out and disconnect buttons while
 * connected and closes itself once disconnected. In result mode only the share button follows the
 * connection. Sharing asks the game controller to build a message and then posts it.
 */
using UnityEngine;

public class UIGooglePlus : UIController
{
	private bool m_ResultMode;

	private bool m_Connected;

	[SerializeField]
	private GameObject m_SignInButton;

	[SerializeField]
	private GameObject m_ShareButton;

	[SerializeField]
	private GameObject m_SignOutButton;

	[SerializeField]
	private GameObject m_DisconnectButton;

	public bool ResultMode
	{
		set
		{
			this.m_ResultMode = value;
		}
	}

	public override void Open()
	{
		base.Open();
		this.UpdateButtonState();
	}

	public override void Close()
	{
		base.Close();
	}

	private void Update()
	{
		this.UpdateButtonState();
	}

	private void OnPushClose()
	{
		this.Close();
	}

	private void OnPushSignIn()
	{
		Native.signInGooglePlus();
	}

	public void OnPushShare()
	{
		if (!Native.isConnectedGooglePlus())
		{
			return;
		}
		// Sharing first sends a page-view. It then has the controller build either the result
		// message or the general one through SendMessage before GooglePlusMessage is read, so the
		// post uses whatever that handler set.
		Native.SNSTrackPageView("/google");
		if (this.m_ResultMode)
		{
			App.GameControl.SendMessage("OnRequestCreateResultGooglePlusMessage");
		}
		else
		{
			App.GameControl.SendMessage("OnRequestCreateGooglePlusMessage");
		}
		this.App.UI.PostGooglePlus(App.GameControl.GooglePlusMessage);
	}

	private void OnPushSignOut()
	{
		this.m_Connected = false;
		Native.signOutGooglePlus();
		this.OnPushClose();
	}

	private void OnPushDisconnect()
	{
		this.m_Connected = false;
		Native.disconnectedGooglePlus();
		this.OnPushClose();
	}

	private void UpdateButtonState()
	{
		this.m_Connected = Native.isConnectedGooglePlus();
		// The sign-in button is hidden in every state.
		NGUITools.SetActive(this.m_SignInButton, false);
		NGUITools.SetActive(this.m_ShareButton, this.m_Connected);
		if (!this.m_ResultMode)
		{
			NGUITools.SetActive(this.m_SignOutButton, this.m_Connected);
			NGUITools.SetActive(this.m_DisconnectButton, this.m_Connected);
			// Because this runs from Open and Update, a panel opened in normal mode while
			// disconnected closes at once.
			if (!this.m_Connected)
			{
				this.OnPushClose();
			}
		}
		else
		{
			NGUITools.SetActive(this.m_SignOutButton, false);
			NGUITools.SetActive(this.m_DisconnectButton, false);
		}
	}
}

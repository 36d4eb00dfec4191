using UnityEngine;

/// <summary>
/// A menu with Retry and Title buttons that run the game controller's retry and title sequences.
/// </summary>
public class UIRetryMenuBase : UIController
{
	/// <summary>
	/// Points the button message at the path to this menu's handler.
	/// </summary>
	protected void AttachEventToButtonMessage(ref ButtonCallbackInfo info)
	{
		UIButtonMessage message = transform.FindChild(info.Path).GetComponent<UIButtonMessage>();
		message.target = gameObject;
		message.functionName = info.FunctionName;
	}

	protected virtual void OnPushRetry()
	{
		OnButtonPush(delegate
		{
			App.GameControl.SendMessage("OnRequestRetryFadeStart");
			App.UI.FadeOut(delegate
			{
				App.GameControl.SendMessage("OnCompleteRetryFadeOut");
				Close();
				App.UI.FadeIn(delegate
				{
					App.GameControl.SendMessage("OnCompleteRetryFadeIn");
					ButtonLock = false;
				}, 1.0f);
			}, 1.0f);
		});
	}

	protected virtual void OnPushReturnTitle()
	{
		OnButtonPush(delegate
		{
			App.GameControl.SendMessage("OnRequestTitleFadeStart");
			App.UI.FadeOut(delegate
			{
				App.GameControl.SendMessage("OnCompleteTitleFadeOut");
				Close();
				App.State.Change(ApplicationManager.STATE.MENU);
				App.UI.FadeIn(null, 1.0f);
				ButtonLock = false;
			}, 1.0f);
		});
	}
}

/*
 * Base class for UI screens. Open and Close toggle the object's active state, and Unity's OnEnable
 * and OnDisable forward to the OnEnter and OnExit hooks that subclasses override, clearing the
 * button lock each time. OnButtonPush runs an action and then blocks further pushes until the lock
 * is cleared. Root finds the NGUI UIRoot and caches it for all screens.
 */
using System;
using UnityEngine;

public partial class UIController : MonoBehaviour
{
	private bool m_ButtonLock;

	private static UIRoot m_RootUI;

	protected bool ButtonLock
	{
		get
		{
			return this.m_ButtonLock;
		}
		set
		{
			this.m_ButtonLock = value;
		}
	}

	public UIRoot Root
	{
		get
		{
			// The cached root is static and shared by every screen. A failed lookup returns null
			// without caching, so the next access searches again.
			if (UIController.m_RootUI == null)
			{
				string text = " Portrait";
				if (this.App.GameControl.LandscapeMode)
				{
					text = " Landscape";
				}
				GameObject rootObject = GameObject.Find("Common/UI Root (2D)");
				if (rootObject == null)
				{
					return null;
				}
				UIController.m_RootUI = rootObject.GetComponent<UIRoot>();
			}
			return UIController.m_RootUI;
		}
	}

	public virtual void Open()
	{
		NGUITools.SetActive(base.gameObject, true);
	}

	public virtual void Close()
	{
		NGUITools.SetActive(base.gameObject, false);
	}

	protected virtual void OnEnter()
	{
	}

	protected virtual void OnExit()
	{
	}

	private void OnEnable()
	{
		this.m_ButtonLock = false;
		this.OnEnter();
	}

	private void OnDisable()
	{
		this.m_ButtonLock = false;
		this.OnExit();
	}

	protected void OnButtonPush(Action action)
	{
		if (!base.enabled)
		{
			return;
		}
		// The lock is set after action runs, so an action that clears ButtonLock itself still
		// leaves the screen locked.
		if (this.ButtonLock)
		{
			return;
		}
		action();
		this.ButtonLock = true;
	}
}

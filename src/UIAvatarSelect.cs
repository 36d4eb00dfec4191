/*
 * Avatar selection screen. On each entry it recomputes which of the four avatars are unlocked from
 * save_field.multiWin. It then gives each button an on, off or lock background and enables the
 * button's collider only when that avatar is selected or unlocked. Choosing an avatar saves its
 * index and returns to the mode select screen through a fade.
 */
using System;
using UnityEngine;

public class UIAvatarSelect : UIController
{
	[SerializeField]
	private GameObject[] m_AvatarButtons;

	protected override void OnEnter()
	{
		// The unlock flags are written into the save data here but saved to disk only when an
		// avatar is chosen.
		CustomSaveData.save_field.avatarUnlocked[0] = Singleton<GameParameter>.GetInstance().GetAvator(0, CustomSaveData.save_field.multiWin);
		CustomSaveData.save_field.avatarUnlocked[1] = Singleton<GameParameter>.GetInstance().GetAvator(1, CustomSaveData.save_field.multiWin);
		CustomSaveData.save_field.avatarUnlocked[2] = Singleton<GameParameter>.GetInstance().GetAvator(2, CustomSaveData.save_field.multiWin);
		CustomSaveData.save_field.avatarUnlocked[3] = Singleton<GameParameter>.GetInstance().GetAvator(3, CustomSaveData.save_field.multiWin);
		for (int i = 0; i < this.m_AvatarButtons.Length; i++)
		{
			Transform button = this.m_AvatarButtons[i].transform;
			if (i == CustomSaveData.save_field.avatarIndex)
			{
				// Sprite names are 1-based: button 0 uses avatar_1_on, avatar_1_off or
				// avatar_1_lock.
				button.FindChild("Background").GetComponent<UISprite>().spriteName = "avatar_" + (i + 1) + "_on";
				button.collider.enabled = true;
			}
			else if (CustomSaveData.save_field.avatarUnlocked[i])
			{
				button.FindChild("Background").GetComponent<UISprite>().spriteName = "avatar_" + (i + 1) + "_off";
				button.collider.enabled = true;
			}
			else
			{
				button.FindChild("Background").GetComponent<UISprite>().spriteName = "avatar_" + (i + 1) + "_lock";
				button.collider.enabled = false;
			}
		}
	}

	private void OnPushBack()
	{
		base.OnButtonPush(delegate
		{
			this.App.UI.FadeOut(delegate
			{
				this.App.UI.FadeIn(null, 1f);
				this.App.UI.ModeSelect.Open();
				this.Close();
			}, 1f);
		});
	}

	private void OnPushAvatar(GameObject button)
	{
		// The button name must be the avatar index plus "_Button", so "2_Button" gives 2. A name
		// that leaves non-digits makes int.Parse throw.
		int avatarIndex = int.Parse(button.name.Replace("_Button", string.Empty));
		CustomSaveData.save_field.avatarIndex = avatarIndex;
		CustomSaveData.Save();
		// The return goes through OnButtonPush. Once the fade has started, later taps still save
		// but do not start another fade.
		this.OnPushBack();
	}
}

/*
 * Mode select screen. Entering plays the title music, fades in and fills the profile panel from
 * saved data: avatar, badge, win and loss counts with units, user name, map unlocks and honor. Its
 * buttons fade out to single play, multiplayer matching, the menu, the map or avatar selection.
 * Multiplayer requires a network, and if no user name is saved the registration dialog comes
 * first. In non-release builds, extra buttons change the saved win and loss counts and refresh
 * every display derived from them.
 */
using UnityEngine;

public class UIModeSelect : UIController
{
    [SerializeField]
    private UISprite m_AvatarSprite;

    [SerializeField]
    private UILabel m_WinCount;

    [SerializeField]
    private UILabel m_LoseCount;

    [SerializeField]
    private UILabel m_UserName;

    [SerializeField]
    private UILabel m_Honor;

    [SerializeField]
    private UISlicedSprite m_Badge;

    [SerializeField]
    private UIMap m_Map;

    [SerializeField]
    private UILabel m_WinCountUnit;
    [SerializeField]
    private UILabel m_LoseCountUnit;

    protected override void OnEnter()
    {
        App.Sound.FadeBGM("TITLE", 1f, SoundManager.SOUND_KIND.BGM_00);

        App.UI.FadeIn(null, 1f);
        // The saved avatar index starts at 0 while sprite names start at 1, so index 0 gives
        // avatar_1_on.
        m_AvatarSprite.spriteName = "avatar_" + (CustomSaveData.save_field.avatarIndex + 1) + "_on";
        // The badge depends on both counts, while the honor set further down depends on wins only.
        m_Badge.spriteName = App.GetBadge(CustomSaveData.save_field.multiWin, CustomSaveData.save_field.multiLose);
        m_WinCount.text = CustomSaveData.save_field.multiWin.ToString();
        m_LoseCount.text = CustomSaveData.save_field.multiLose.ToString();
        // UIラベルの更新設定
        if (CustomSaveData.save_field.multiWin == 1)
        {
        	// Singular only for exactly one win; zero or more wins take the plural, and losses
        	// follow the same rule.
        	m_WinCountUnit.text = "Win";
        }
        else
        {
        	m_WinCountUnit.text = "Wins";
        }
        if (CustomSaveData.save_field.multiLose == 1)
        {
        	m_LoseCountUnit.text = "Loss";
        }
        else
        {
        	m_LoseCountUnit.text = "Losses";
        }

        // Falls back to the common ME message when no user name is saved.
        if (string.IsNullOrEmpty(SaveData.SystemSaveData.UserName))
        {
            m_UserName.text = App.UI.GetCommonMessage(Message.Common_msg.ME);
        }
        else
        {
            m_UserName.text = SaveData.SystemSaveData.UserName;
        }

        // All map children are activated before the unlock refresh runs over them.
        NGUITools.SetActiveChildren(m_Map.gameObject, true);
        m_Map.UpdateUnlock(true, true); // セーブデータ内の全地域が解放されているにも関わらず 最初の数ステージ分しかUnlockされないので対処
        // The honor title is chosen by GameParameter from the win count alone.
        m_Honor.text = GameParameter.GetInstance().GetHonor(CustomSaveData.save_field.multiWin);
    }

    private void OnPushSingle()
    {
        OnButtonPush(() => {

            // The menu BGM key may be empty, in which case no music is stopped before the game
            // starts.
            string key = App.GameControl.MenuBGM_Key;
            if (!string.IsNullOrEmpty(key))
            {
                App.Sound.StopBGM(key, 1f, SoundManager.SOUND_KIND.BGM_00);
            }

            App.UI.FadeOut(() => {
                // The single-player flag is set just before the state change to GAME.
                GameController.IsMultiPlayer = false;
                App.State.Change(ApplicationManager.STATE.GAME);
            });
        });
    }

    private void OnPushMulti()
    {
        if (Native.IsConnectedNetwork() == false)
        {
            Native.ShowMessage(
                  App.UI.GetCommonMessage(Message.Common_msg.RANKING_NETWORK_ERROR_TITLE)
                , App.UI.GetCommonMessage(Message.Common_msg.RANKING_NETWORK_ERROR_MESSAGE)
                , App.UI.GetCommonMessage(Message.Common_msg.RANKING_USER_NAME_ERROR_BUTTONCAPTION)
            );
            return;
        }

        // A player without a user name goes through the registration dialog. Its OK action fades
        // out, clears ButtonLock and starts multiplayer; cancel gets no action.
        if (string.IsNullOrEmpty(SaveData.SystemSaveData.UserName))
        {
            // オンライン状態にはじめてなるためダイアログを出す
            App.UI.RegisterRanking.SetActionPushOKButton(() => {
                App.UI.FadeOut(() => {
                    // メニューの処理終了
                    ButtonLock = false;
                    StartMultiPlayer();
                });
            });
            App.UI.RegisterRanking.SetActionPushCancelButton(null);
            App.UI.RegisterRanking.Open();
            return;
        }

        OnButtonPush(() => {
            App.UI.FadeOut(() => {
                StartMultiPlayer();
            });
        });
    }

    /// <summary>
    /// ランドスケープ用の戻る
    /// </summary>
    private void OnPushBack()
    {
        OnButtonPush(() => {
            App.UI.FadeOut(() => {
                App.State.Change(ApplicationManager.STATE.MENU);
                // Returns to the menu and fades back in after the state change.
                App.UI.FadeIn(null, 1f);
            });
        });
    }

    private void OnPushMap()
    {
        OnButtonPush(() => {
            App.UI.FadeOut(() => {
                App.State.Change(ApplicationManager.STATE.MAPMENU);
            });
        });
    }

    private void OnPushAvatarSelect()
    {
        OnButtonPush(() => {
            App.UI.FadeOut(() => {
                // Fades straight back in and swaps this screen for avatar selection without
                // changing the application state.
                App.UI.FadeIn(null, 1f);
                App.UI.AvatarSelect.Open();
                Close();
            });
        });
    }

    private void StartMultiPlayer()
    {
        // IsWinner is reset so a result from an earlier match does not carry into the new one.
        GameController.IsMultiPlayer = true;
        GameController.IsWinner = false;
        App.State.Change(ApplicationManager.STATE.MATCHING);
    }
    private void OnGUI() {
        if (Property.release) return;

        // Each - or + button changes wins or losses by one and refreshes the badge, counts, map
        // unlocks and honor; the middle buttons only label the rows.
        if (GUI.Button(new Rect(100, 400, 100, 100), "-")) {
            CustomSaveData.save_field.multiWin--;
            m_Badge.spriteName = App.GetBadge(CustomSaveData.save_field.multiWin, CustomSaveData.save_field.multiLose);
            m_WinCount.text = CustomSaveData.save_field.multiWin.ToString();
            m_LoseCount.text = CustomSaveData.save_field.multiLose.ToString();
            m_Map.UpdateUnlock(true, true);
            m_Honor.text = GameParameter.GetInstance().GetHonor(CustomSaveData.save_field.multiWin);
        }
        if (GUI.Button(new Rect(200, 400, 100, 100), "Win")) {
        }
        if (GUI.Button(new Rect(300, 400, 100, 100), "+")) {
            CustomSaveData.save_field.multiWin++;
            m_Badge.spriteName = App.GetBadge(CustomSaveData.save_field.multiWin, CustomSaveData.save_field.multiLose);
            m_WinCount.text = CustomSaveData.save_field.multiWin.ToString();
            m_LoseCount.text = CustomSaveData.save_field.multiLose.ToString();
            m_Map.UpdateUnlock(true, true);
            m_Honor.text = GameParameter.GetInstance().GetHonor(CustomSaveData.save_field.multiWin);
        }

        if (GUI.Button(new Rect(100, 550, 100, 100), "-")) {
            CustomSaveData.save_field.multiLose--;
            m_Badge.spriteName = App.GetBadge(CustomSaveData.save_field.multiWin, CustomSaveData.save_field.multiLose);
            m_WinCount.text = CustomSaveData.save_field.multiWin.ToString();
            m_LoseCount.text = CustomSaveData.save_field.multiLose.ToString();
            m_Map.UpdateUnlock(true, true);
            m_Honor.text = GameParameter.GetInstance().GetHonor(CustomSaveData.save_field.multiWin);
        }
        if (GUI.Button(new Rect(200, 550, 100, 100), "Loss")) {
        }
        if (GUI.Button(new Rect(300, 550, 100, 100), "+")) {
            CustomSaveData.save_field.multiLose++;
            m_Badge.spriteName = App.GetBadge(CustomSaveData.save_field.multiWin, CustomSaveData.save_field.multiLose);
            m_WinCount.text = CustomSaveData.save_field.multiWin.ToString();
            m_LoseCount.text = CustomSaveData.save_field.multiLose.ToString();
            m_Map.UpdateUnlock(true, true);
            m_Honor.text = GameParameter.GetInstance().GetHonor(CustomSaveData.save_field.multiWin);
        }
    }
}

/*
 * Matching screen. Entering fades in and starts the loader animation, and opening types out one of
 * ten tips while advancing a saved index so the next visit shows the next tip. The close handler
 * finalizes the socket connection and returns to the menu. In non-release builds, on-screen
 * buttons step through the tips or force a win or loss result.
 */
using UnityEngine;

public class UIMatching : UIController
{
    [SerializeField]
    private NekoLoader m_NekoLoader;

    [SerializeField]
    private TextMesh m_Tips;

    [SerializeField]
    private UILabel m_Connecting;

    protected override void OnEnter()
    {
        App.UI.FadeIn(null, 1f);

        if (m_NekoLoader != null)
        {
            m_NekoLoader.Anim();
        }
    }

    public override void Open()
    {
        base.Open();

        StartCoroutine(ShowTips());
    }

    private System.Collections.IEnumerator ShowTips()
    {
        m_Tips.text = string.Empty;

        // Clamped to 0..9, which matches the message keys TIPS_00 to TIPS_09.
        int tipsIndex = Mathf.Clamp(CustomSaveData.save_field.tipsIndex, 0, 9);

        string tipsMessage = App.UI.GetGameMessage(string.Format("TIPS_{0:D2}", tipsIndex));
        // Advances the saved index for the next visit, wrapping from 9 back to 0.
        if (CustomSaveData.save_field.tipsIndex >= 9)
        {
            CustomSaveData.save_field.tipsIndex = 0;
        }
        else
        {
            CustomSaveData.save_field.tipsIndex++;
        }

        int i = 0;
        // The bound is inclusive so the last pass shows the whole text. For example, "Hi" shows
        // "", "H", then "Hi", 0.1 seconds apart.
        while (i <= tipsMessage.Length)
        {
            m_Tips.text = tipsMessage.Substring(0, i);
            yield return new WaitForSeconds(0.1f);
            ++i;
        }

        yield break;
    }

    private void OnPushClose()
    {
        OnButtonPush(() => {
            // Finalized before the fade starts, so matching stops while the screen is still fading
            // out.
            WebSocketManager.I.Finalize();

            App.UI.FadeOut(() => {
                App.State.Change(ApplicationManager.STATE.MENU);
                App.UI.FadeIn(null, 1f);
            });
        });

        return;
    }

    private void OnGUI() {
        if (Property.release) return;

        if (GUI.Button(new Rect(100f, 100f, 100f, 100f), "-")) {
            // The - and + buttons step the saved index within 0..9 and retype the tip; the middle
            // button only shows the current index.
            CustomSaveData.save_field.tipsIndex = CustomSaveData.save_field.tipsIndex == 0 ? 0 : CustomSaveData.save_field.tipsIndex - 1;
            var tipsInd = CustomSaveData.save_field.tipsIndex;
            StartCoroutine(this.showTipsForDebug(tipsInd));
        }
        if (GUI.Button(new Rect(200f, 100f, 100f, 100f), "Tips" + CustomSaveData.save_field.tipsIndex.ToString())) {
        }
        if (GUI.Button(new Rect(300f, 100f, 100f, 100f), "+")) {
            CustomSaveData.save_field.tipsIndex = CustomSaveData.save_field.tipsIndex == 9 ? 9 : CustomSaveData.save_field.tipsIndex + 1;
            var tipsInd = CustomSaveData.save_field.tipsIndex;
            StartCoroutine(this.showTipsForDebug(tipsInd));
        }

        if (GUI.Button(new Rect(100f, 250f, 100f, 100f), "WIN")) {
            // Forces the result flag and jumps to the multiplayer result state through the NikuOut
            // transition.
            GameController.IsWinner = true;

            App.UI.NikuOut(() => {
                App.State.Change(ApplicationManager.STATE.MULTIRESULT);
            });
        }
        if (GUI.Button(new Rect(250f, 250f, 100f, 100f), "LOSE")) {
            GameController.IsWinner = false;

            App.UI.NikuOut(() => {
                App.State.Change(ApplicationManager.STATE.MULTIRESULT);
            });
        }
    }

    private System.Collections.IEnumerator showTipsForDebug(int tipsInd)
    {
        Debug.Log(tipsInd.ToString());
        // The message comes from the saved index and tipsInd is only logged. Unlike ShowTips, this
        // does not advance the index.
        int tipsIndex = Mathf.Clamp(CustomSaveData.save_field.tipsIndex, 0, 9);
        string tipsMessage = App.UI.GetGameMessage(string.Format("TIPS_{0:D2}", tipsIndex));
        Debug.Log(tipsMessage);

        int i = 0;
        while (i <= tipsMessage.Length)
        {
            m_Tips.text = tipsMessage.Substring(0, i);
            yield return new WaitForSeconds(0.1f);
            ++i;
        }

        yield break;
    }
	
}

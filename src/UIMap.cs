/*
 * Shows the area map. On start it forces the first area open, frames m_Root for the highest
 * unlocked tier and sets each area's locked or unlocked look from the save data. Update then eases
 * m_Root toward that tier's framing every frame unless an unlock animation runs. UpdateUnlock,
 * which the map menu calls on entry, opens each area the multiplayer win count allows, animates
 * it, saves, reports achievements and refreshes the remaining-wins label. m_EffectFlag is the
 * switch shared between the unlock animation and Update's easing.
 */
using UnityEngine;

public class UIMap : UIController {
	#region Parameter

	/* ゲーム内データ */
	[System.Serializable] public class CameraData {
		[SerializeField] public Vector3 Position;
		[SerializeField] public Vector3 Scale;
	};

	[SerializeField] MapArea[] m_MapAreas;
	/// <summary>
	/// Entries 0 to 3 frame the MAP_01, MAP_03, MAP_05 and MAP_09 tiers; Start and Update read all
	/// four, so at least four are needed.
	/// </summary>
	[SerializeField] CameraData[] m_CameraData;
	public GameObject m_Root;

	/// <summary>
	/// True while an unlock animation plays; Update leaves m_Root alone until the animation
	/// callback clears it.
	/// </summary>
	bool m_EffectFlag;

	//追加
	[SerializeField] public UILabel m_LabelLeftWinCount;


	#endregion

	#region Function


	/*MonoBehaviour Functions*/
	public void Start(){

		m_EffectFlag = false;

		CustomSaveData.save_field.areaUnlocked[(int)Property.TAG_MAP_AREA.MAP_01] = true;	//1面は解放されない時でもステージ1が遊べるように変更
		

		// アンロック状態によって初期位置設定
		if(CustomSaveData.save_field.areaUnlocked[(int)Property.TAG_MAP_AREA.MAP_01]){
			// Later checks overwrite earlier ones, so the highest tier wins: with MAP_03 and
			// MAP_05 open but not MAP_09, m_Root takes m_CameraData[2].
			m_Root.transform.localPosition = m_CameraData[0].Position;
			m_Root.transform.localScale = m_CameraData[0].Scale;
		}
		if(CustomSaveData.save_field.areaUnlocked[(int)Property.TAG_MAP_AREA.MAP_03]){
			m_Root.transform.localPosition = m_CameraData[1].Position;
			m_Root.transform.localScale = m_CameraData[1].Scale;
		}
		if(CustomSaveData.save_field.areaUnlocked[(int)Property.TAG_MAP_AREA.MAP_05]){
			m_Root.transform.localPosition = m_CameraData[2].Position;
			m_Root.transform.localScale = m_CameraData[2].Scale;
		}
		if(CustomSaveData.save_field.areaUnlocked[(int)Property.TAG_MAP_AREA.MAP_09]){
			m_Root.transform.localPosition = m_CameraData[3].Position;
			m_Root.transform.localScale = m_CameraData[3].Scale;
		}

		// アンロック状態にしたがってマップの状態（Lock / Unlock）を作る
		for (int i = 0; i < m_MapAreas.Length; ++i) {

			// Area i reads areaUnlocked[i], so the save array must be at least as long as
			// m_MapAreas; no animation here.
			m_MapAreas[i].UpdateAreaStatus(CustomSaveData.save_field.areaUnlocked[i], false, i);
		}
		UpdateLeftCount();
	}


	private void UpdateLeftCount()
	{

		string text = string.Empty;

		//残りの勝利回数を求める
		int leftWin = Singleton<GameParameter>.GetInstance().GetNextAreaLeftWinCount(CustomSaveData.save_field.multiWin) - CustomSaveData.save_field.multiWin;

		if(leftWin < 0)
		{
			text = App.UI.GetGameMessage(Message.Game_msg.UNLOCK_COMPLETE);

		}else if(leftWin == 1)
		{
			text = string.Format(App.UI.GetGameMessage(Message.Game_msg.UNLOCK_LEFT), leftWin);

			// Singular text comes from replacing "points", which only changes localized strings
			// containing that word.
			text = text.Replace ("points", "point");

		}else
		{
			text = string.Format(App.UI.GetGameMessage(Message.Game_msg.UNLOCK_LEFT), leftWin);
		}
		
		m_LabelLeftWinCount.text = text;
	
	}




	private void Update()
	{
		int unlock = 0;
		if(CustomSaveData.save_field.areaUnlocked[(int)Property.TAG_MAP_AREA.MAP_01]){unlock = 0;}
		if(CustomSaveData.save_field.areaUnlocked[(int)Property.TAG_MAP_AREA.MAP_03]){unlock = 1;}
		if(CustomSaveData.save_field.areaUnlocked[(int)Property.TAG_MAP_AREA.MAP_05]){unlock = 2;}
		if(CustomSaveData.save_field.areaUnlocked[(int)Property.TAG_MAP_AREA.MAP_09]){unlock = 3;}

		if(!m_EffectFlag && m_Root != null)
		{
			// Lerp with Time.deltaTime covers that fraction of the remaining distance each frame,
			// about 1/60 at 60 fps, giving an eased approach; tier 0 uses t = 1 and snaps.
			if(unlock == 1)
			{
				m_Root.transform.localPosition = Vector3.Lerp(m_Root.transform.localPosition, m_CameraData[1].Position, Time.deltaTime);
				m_Root.transform.localScale = Vector3.Lerp(m_Root.transform.localScale, m_CameraData[1].Scale, Time.deltaTime);
			}
			else if(unlock == 2)
			{
				m_Root.transform.localPosition = Vector3.Lerp(m_Root.transform.localPosition, m_CameraData[2].Position, Time.deltaTime);
				m_Root.transform.localScale = Vector3.Lerp(m_Root.transform.localScale, m_CameraData[2].Scale, Time.deltaTime);
			}
			else if(unlock == 3)
			{
				m_Root.transform.localPosition = Vector3.Lerp(m_Root.transform.localPosition, m_CameraData[3].Position, Time.deltaTime);
				m_Root.transform.localScale = Vector3.Lerp(m_Root.transform.localScale, m_CameraData[3].Scale, Time.deltaTime);
			}
			else
			{
				m_Root.transform.localPosition = Vector3.Lerp(m_Root.transform.localPosition, m_CameraData[0].Position, 1.0f);
				m_Root.transform.localScale = Vector3.Lerp(m_Root.transform.localScale, m_CameraData[0].Scale, 1.0f);
			}
		}
	}

	public void UpdateUnlock(bool menuMode, bool animFlag){

		// First area index whose lock mask is shown: 3, 5, 9 or 11 for the highest open tier among
		// MAP_01, MAP_03, MAP_05 and MAP_09.
		int unlock = 3;
		bool animPlay = false;

		if(CustomSaveData.save_field.areaUnlocked[(int)Property.TAG_MAP_AREA.MAP_01]){unlock = 3;}
		if(CustomSaveData.save_field.areaUnlocked[(int)Property.TAG_MAP_AREA.MAP_03]){unlock = 5;}
		if(CustomSaveData.save_field.areaUnlocked[(int)Property.TAG_MAP_AREA.MAP_05]){unlock = 9;}
		if(CustomSaveData.save_field.areaUnlocked[(int)Property.TAG_MAP_AREA.MAP_09]){unlock = 11;}

		UpdateLeftCount();

		// Starts at 1, so area 0 is never unlocked or refreshed here.
		for (int i = 1; i < m_MapAreas.Length; ++i) {
			//　ロックされていて、解除可能ならアニメ
			if(!CustomSaveData.save_field.areaUnlocked[i]){
				if(CanUnlockArea(i)){
					// Set before the animation so Update stops moving m_Root; the completion
					// callback clears it. The area is saved as unlocked before the animation ends.
					m_EffectFlag = true;
					animPlay = true;
					m_MapAreas[i].gameObject.SetActive(true); 
					CustomSaveData.save_field.areaUnlocked[i] = true;
					m_MapAreas[i].UpdateAreaStatus(CustomSaveData.save_field.areaUnlocked[i], animFlag, i, (index) => {
						if(menuMode){
							// 解放されたエリア名を入れたダイアログを表示
							string localized_area_name = App.UI.GetGameMessage(string.Format("AREA_{0:D2}", index));
							string text = string.Format(App.UI.GetGameMessage(Message.Game_msg.AREA_UNLOCK), localized_area_name);
							App.UI.Dialog.ShowOK(text, null);
						}
						m_EffectFlag = false;
					});
				}else{
					//　まだロックされているならマスクだけ見せておく
					if(i >= unlock){
						m_MapAreas[i].gameObject.SetActive(true); 
					}
				}
			}else{
				m_MapAreas[i].UpdateAreaStatus(true, false, i);
			}
			// Checked on each pass, so once MAP_02 is open, HideYouNeko(0) on MAP_01 is called
			// once per index from 1 up.
			if(CustomSaveData.save_field.areaUnlocked[(int)Property.TAG_MAP_AREA.MAP_02]){
				m_MapAreas[(int)Property.TAG_MAP_AREA.MAP_01].HideYouNeko(0);
			}
		}
		// Saves all unlocks from this call together, before achievements are reported.
		CustomSaveData.Save ();

		//アチーブメントチェック
		if(CustomSaveData.save_field.areaUnlocked[(int)Property.TAG_MAP_AREA.MAP_02])
		{
			Singleton<GooglePlayGameService>.GetInstance().UnlockAchievement("ACHIEVEMENT_ID_1",100.0f);
		}
		if(CustomSaveData.save_field.areaUnlocked[(int)Property.TAG_MAP_AREA.MAP_06])
		{
			Singleton<GooglePlayGameService>.GetInstance().UnlockAchievement("ACHIEVEMENT_ID_2",100.0f);
		}
		if(CustomSaveData.save_field.areaUnlocked[(int)Property.TAG_MAP_AREA.MAP_11])
		{
			Singleton<GooglePlayGameService>.GetInstance().UnlockAchievement("ACHIEVEMENT_ID_3",100.0f);
		}

		//　エリア解放のSE
		if(animPlay){
			// Plays once per call, however many areas unlocked.
			App.Sound.PlaySE("AREA_UNLOCK");
		}
	}
	#endregion

	#region Prvate_Function

	private bool CanUnlockArea(int areaIndex) {
		//　エリアにある国と、勝利数から解除出来るか判定する
		return Singleton<GameParameter>.GetInstance().GetArea(areaIndex, CustomSaveData.save_field.multiWin);
	}
	#endregion

}

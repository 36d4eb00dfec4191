/*
 * Receives button presses from the EX2D UI layer and dispatches them by the pressed button's
 * GameObject name. Every press is ignored unless GameController.IsGameState reports the game state
 * with the pause menu closed. Both the pause button and the Pause method do nothing once the timer
 * is effectively zero.
 */
using UnityEngine;

// UIのボタンイベント結果を受け取るクラス
// このプロジェクトに最適化したUI用クラスにカスタマイズしたものを使用しています。
public class GameUIManager : EX2D_GUIController
{
	void Awake()
	{
	}
	
	////////////////////////////////////////////////////
	//	ボタン処理
	////////////////////////////////////////////////////
	public	override	void	OnButtonPressed( EX2D_Button iButton ){
		if (!GameController.IsGameState())
		{
			return;
		}
		
		// Names must match exactly; a button whose name has no case here does nothing.
		switch( iButton.name )
		{
		case "PauseButton":
			
			// Same 0.9 scale that SetEnableGame restores.
			iButton.transform.localScale = new Vector3( 0.9f, 0.9f, 1.0f );
			
			// タイム切れ間近なら処理を返す
			if( TimeManager.GetInstance().m_Timer < 1e-5f )
			{
				// Returns before OnPause and the button sound, so a press at time-out is silent.
				return;
			}
			
			TimeManager.GetInstance().OnPause();
			
			// 操作音
			App.Sound.PlaySE( "BUTTON", -1f ,0f ,false);
			
			break;

		case "PuzzleItem_Bomb":
			PuzzleItem bombItem = iButton.GetComponent<PuzzleItem>();
			// Both the component and its kind must be a bomb before the touch is handled.
			if( bombItem != null && bombItem.IsBombPanel(bombItem.m_Kind) )
			{
				bombItem.OnTouchBombItem();
			}

			break;

		case "PuzzleItem_Egg":
			PuzzleItem eggItem = iButton.GetComponent<PuzzleItem>();
			// Same check for egg panels.
			if( eggItem != null && eggItem.IsEggPanel(eggItem.m_Kind) )
			{
				eggItem.OnTouchEggItem();
			}
			
			break;

		case "GenerateAll":
			PuzzleGenerator.GetInstance().GenerateAll();
			break;

		case "Count3":
			PuzzleGenerator.GetInstance().SetColorCount3();
			break;
			
		case "Count4":
			PuzzleGenerator.GetInstance().SetColorCount4();
			break;
			
		case "Count5":
			PuzzleGenerator.GetInstance().SetColorCount5();
			break;
			
		case "Count6":
			PuzzleGenerator.GetInstance().SetColorCount6();
			break;
		}
	}

	public	override	void	OnEscape(){
	}

	////////////////////////////////////////////////////
	//	Pause
	//  ポーズ画面表示
	////////////////////////////////////////////////////
	public	void	Pause(){

		// 腰抜けのキケン対策
		if( TimeManager.GetInstance().m_Timer < 1e-5f )
		{
			return;
		}

		// OnPause is called only when the timer is not already paused.
		if( TimeManager.GetInstance() != null && TimeManager.GetInstance().IsPause == false ){
			TimeManager.GetInstance().OnPause();
		}

	}

}

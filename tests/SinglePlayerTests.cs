/*
 * Tests the single-player rules by starting offline, waiting until the timer runs and the board is
 * settled, then painting cells with SetSprite and dragging or touching them by cell number. Cells
 * are numbered row by row on the 7 by 7 board, so a cell is its row times 7 plus its column. For
 * example, 0 to 6 is the first row and 5 + r * 7 is column 5. Hooks such as OnReleaseBombItem,
 * OnReleaseEggItem, OnReleaseChain and OnDestroyItem record what the game released and in what
 * order. Setting m_Timer to a small value reaches time over quickly.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The single-player game: chains, bombs, eggs, the timer, time-over with the result, and the pause menu.
/// </summary>
public class SinglePlayerTests
{
	/// <summary>
	/// A single-player game whose timer has just started, with the board settled; unless asked for, no white
	/// panel appears, so that painted cells keep their kind.
	/// </summary>
	private static Game StartSingle(string prefs = null, bool whitePanels = false)
	{
		Game game = new Game(prefs, "--offline");
		game.Launch();
		game.Run("click Button Start", "wait 1.5", "click Single");
		game.Until(() => !TimeManager.GetInstance().IsPause);
		game.Until(Settled);
		if (!whitePanels)
		{
			// Setting OnTimeEvent to null drops all of its handlers. The white-panel test keeps
			// them and finds a PANEL_06 within 5.5 seconds.
			TimeManager.GetInstance().OnTimeEvent = null;
		}
		return game;
	}

	private static bool Settled()
	{
		// Settled means no panel is moving and none is waiting above the 49 board cells.
		return PuzzleGenerator.GetInstance().m_PuzzleList.All(i => i.m_State == PuzzleState.STAY && i.GetIndex() < 49);
	}

	private static PuzzleItem At(int cell)
	{
		return PuzzleGenerator.GetInstance().m_PuzzleList.First(i => i.GetIndex() == cell);
	}

	/// <summary>
	/// Gives the cells that kind, and their neighbours other kinds, so that only the painted cells chain.
	/// </summary>
	private static void Paint(PuzzleKind kind, params int[] cells)
	{
		// First turns other cells that already have the kind into PANEL_01, or PANEL_02 when the
		// kind is PANEL_01, so no stray cell of that kind stays next to the chain. Then paints the
		// listed cells.
		for (int cell = 0; cell < 49; cell++)
		{
			if (!cells.Contains(cell) && At(cell).m_Kind == kind)
			{
				At(cell).SetSprite(kind == PuzzleKind.PANEL_01 ? PuzzleKind.PANEL_02 : PuzzleKind.PANEL_01);
			}
		}
		foreach (int cell in cells)
		{
			At(cell).SetSprite(kind);
		}
	}

	[Fact]
	public void Single_PlaysTheReadyAndStartCuesThenRunsTheTimer()
	{
		using (Game game = new Game(null, "--offline"))
		{
			game.Launch();
			// The width is set before the game starts, so the generator's scale is worked out from
			// it and ends at the maximum rate.
			Screen.width = 600;
			game.Run("click Button Start", "wait 1.5", "click Single");
			game.Until(() => game.Show().Contains("cues Ready"));
			game.Until(() => game.Show().Contains("cues Ready Start"));
			game.Until(() => !TimeManager.GetInstance().IsPause);
			Assert.Equal(GameParameter.GeneratorScaleRateMax, PuzzleGenerator.GetInstance().transform.localScale.x);
			game.Run("wait 1.5");
			// After 1.5 seconds of play, the shown time reads 58 and a fraction.
			Assert.Contains("game time 58.", game.Show());
			Assert.Contains("board\n  PANEL_0", game.Show());
		}
	}

	[Fact]
	public void Chain_OfNeighboursOfOneColourClearsAndScores()
	{
		using (Game game = StartSingle())
		{
			Paint(PuzzleKind.PANEL_03, 0, 1, 2);
			PuzzleItem tail = At(2);
			game.Run("drag 0 1 2", "wait 0.1");
			// Three panels score 600, and the third cell's point label shows it; a two-panel chain
			// scores 200 in the result test.
			Assert.Equal("600", PuzzleGenerator.GetInstance().m_PointLabelList[2].m_Label.text);
			Assert.True(PuzzleGenerator.GetInstance().m_PointLabelList[2].m_Label.enabled);
			game.Until(Settled);
			Assert.Contains("score 600 ", game.Show());
			Assert.True(RateManager.GetInstance().m_Rate > 0f);
			// The cleared tail panel is reused elsewhere, so its index changes.
			Assert.NotEqual(2, tail.GetIndex());
		}
	}

	[Fact]
	public void Chain_OfOnePanelOrADiagonalStepOrAnotherColourClearsNothing()
	{
		using (Game game = StartSingle())
		{
			Paint(PuzzleKind.PANEL_03, 0, 8, 16);
			At(1).SetSprite(PuzzleKind.PANEL_04);
			// A single panel, a diagonal path (0, 8 and 16 each step one row down and one column
			// right) and a step onto another colour all score nothing and leave the painted cells
			// in place.
			game.Run("drag 0", "drag 0 8 16", "drag 0 1", "wait 1");
			Assert.Contains("score 0 ", game.Show());
			Assert.True(new[] { 0, 8, 16 }.All(c => At(c).m_Kind == PuzzleKind.PANEL_03));
		}
	}

	[Fact]
	public void LongChains_LeaveLineBombsWhenStraightAndASquareBombOtherwise()
	{
		using (Game game = StartSingle())
		{
			Paint(PuzzleKind.PANEL_02, 0, 1, 2, 3, 4);
			game.Run("drag 0 1 2 3 4", "wait 0.5");
			// Five cells in one row leave a horizontal bomb at the last cell, 4.
			Assert.Equal(PuzzleKind.PANEL_BOMB_HORIZON, At(4).m_Kind);
			game.Until(Settled);
			Paint(PuzzleKind.PANEL_02, 6, 13, 20, 27, 34);
			game.Run("drag 6 13 20 27 34", "wait 0.5");
			// Cells 6 to 34 in steps of 7 are one column, so a vertical bomb is left at 34.
			Assert.Equal(PuzzleKind.PANEL_BOMB_VERTICAL, At(34).m_Kind);
			game.Until(Settled);
			Paint(PuzzleKind.PANEL_02, 22, 23, 24, 31, 38);
			game.Run("drag 22 23 24 31 38", "wait 0.5");
			// The path 22, 23, 24 then down to 31 and 38 turns a corner, so a square bomb is left
			// at 38.
			Assert.Equal(PuzzleKind.PANEL_BOMB_SQUARE, At(38).m_Kind);
		}
	}

	[Fact]
	public void Bomb_ClearsItsRowAndSetsOffTheBombsInIt()
	{
		using (Game game = StartSingle())
		{
			List<int> blasts = new List<int>();
			At(2).SetSprite(PuzzleKind.PANEL_BOMB_HORIZON);
			At(5).SetSprite(PuzzleKind.PANEL_BOMB_VERTICAL);
			PuzzleItem square = At(24);
			square.SetSprite(PuzzleKind.PANEL_BOMB_SQUARE);
			foreach (int cell in new[] { 2, 5, 24 })
			{
				At(cell).OnReleaseBombItem = items => blasts.AddRange(items.Select(i => i.GetIndex()));
			}
			game.Run("touch cell 2");
			game.Until(Settled);
			int[] row = Enumerable.Range(0, 7).ToArray();
			int[] column = Enumerable.Range(0, 7).Select(r => 5 + r * 7).ToArray();
			// The row bomb at 2 clears cells 0 to 6, and this sets off the column bomb at 5, which
			// clears 5, 12 and so on up to 47. Cell 5 is in both lists, so it appears twice on
			// each side of the comparison.
			Assert.Equal(row.Concat(column).OrderBy(c => c), blasts.OrderBy(c => c));
			// The square bomb at 24 is in neither the row nor the column, so it survives.
			Assert.Equal(PuzzleKind.PANEL_BOMB_SQUARE, square.m_Kind);

			// The square bomb, fallen to cell 17, goes off between the end of a released chain's countdown and
			// its recycling.
			Paint(PuzzleKind.PANEL_03, 23, 24);
			// These are read after painting and before the drag: released is the chain panel at 24
			// and blasted is cell 16, next to the bomb.
			PuzzleItem released = At(24);
			PuzzleItem blasted = At(16);
			int recycled = 0;
			released.OnDestroyItem += item => recycled++;
			game.Run("drag 23 24");
			// After 15 frames of the chain's countdown, the press at 17 sets off the bomb. Its 3
			// by 3 area covers 9 to 11, 16 to 18 and 23 to 25, so it includes the released panel
			// at 24.
			game.Commands.Frames(15);
			Input.SetMouse(Commands.CellPoint(17), true);
			game.Until(() => blasted.m_State == PuzzleState.DEATH);
			game.Commands.Frames(1);
			Input.SetMouse(Commands.CellPoint(17), false);
			Assert.True(blasted.transform.localScale.x > 100f);
			game.Until(Settled);
			// Although the blast reaches the released panel during its countdown, the panel's
			// OnDestroyItem fires only once.
			Assert.Equal(1, recycled);
		}
	}

	[Fact]
	public void WhitePanels_AppearInTimeAndAChainHeadedByOneLeavesAnEggThatClearsItsColour()
	{
		using (Game game = StartSingle(null, true))
		{
			game.Run("wait 5.5");
			Assert.Contains(PuzzleGenerator.GetInstance().m_PuzzleList, i => i.m_Kind == PuzzleKind.PANEL_06);
			game.Until(Settled);
			At(14).SetSprite(PuzzleKind.PANEL_06);
			// Cells 40 and 41 are extra PANEL_04 cells away from the chain, so the egg has more
			// than the chain's cells to clear.
			Paint(PuzzleKind.PANEL_04, 15, 16, 17, 18, 40, 41);
			game.Run("drag 14 15 16 17 18", "wait 0.5");
			// A chain headed by the white panel at 14 leaves an egg of the chain's colour at its
			// last cell, 18.
			Assert.Equal(PuzzleKind.PANEL_EGG04, At(18).m_Kind);
			game.Until(Settled);
			List<PuzzleItem> fours = PuzzleGenerator.GetInstance().m_PuzzleList.Where(i => i.m_Kind == PuzzleKind.PANEL_04).ToList();
			List<PuzzleItem> cleared = null;
			At(18).OnReleaseEggItem = items => cleared = items;
			game.Run("touch cell 18");
			// Touching the egg clears every PANEL_04 on the board plus the egg itself, hence the
			// count plus one.
			Assert.Equal(fours.Count + 1, cleared.Count);
			Assert.True(fours.All(cleared.Contains));
		}
	}

	[Fact]
	public void TimeOver_ReleasesTheHeldChainThenSetsOffEggsAndBombsThenShowsTheResult()
	{
		using (Game game = StartSingle())
		{
			List<string> order = new List<string>();
			PuzzleGenerator.GetInstance().OnReleaseChain = items => order.Add("chain");
			At(30).SetSprite(PuzzleKind.PANEL_EGG01);
			At(30).OnReleaseEggItem = items => order.Add("egg");
			At(34).SetSprite(PuzzleKind.PANEL_BOMB_SQUARE);
			At(34).OnReleaseBombItem = items => order.Add("bomb");
			Paint(PuzzleKind.PANEL_03, 0, 1);
			TimeManager.GetInstance().m_Timer = 1f;
			// The mouse is pressed on cell 0 and then moved to cell 1 while still held, so a chain
			// is being drawn when the one-second timer runs out.
			Input.SetMouse(Commands.CellPoint(0), true);
			game.Run("wait 0.1");
			Input.SetMouse(Commands.CellPoint(1), true);
			game.Until(() => ReadyController.GetInstance().m_TimeOver.activeSelf);
			Input.SetMouse(Commands.CellPoint(1), false);
			game.Until(() => game.Show().Contains("panel Panel ResultClear"));
			// At time over, the held chain is released first, then the egg, then the bomb.
			Assert.Equal(new[] { "chain", "egg", "bomb" }, order);
			Assert.True(Settled());
		}
	}

	[Fact]
	public void Result_ShowsScoreHonorAndTheNewBestWhichIsKeptAcrossAStart()
	{
		string prefs = Game.NewPrefs();
		using (Game game = StartSingle(prefs))
		{
			Paint(PuzzleKind.PANEL_03, 0, 1);
			game.Run("drag 0 1");
			TimeManager.GetInstance().m_Timer = 0.5f;
			game.Until(() => game.Show().Contains("panel Panel ResultClear"));
			string screen = game.Show();
			// A two-panel chain gives 200, which earns the Kitten rank and a new best score.
			Assert.Contains("Label Score: 200", screen);
			Assert.Contains("Label Rank: Kitten", screen);
			Assert.Contains("HighScore: new_record", screen);
		}
		using (Game game = StartSingle(prefs))
		{
			// The second start loads the saved best of 200 and a result count of 1.
			Assert.Equal(200, CustomSaveData.save_field.highScore);
			Assert.Equal(1, CustomSaveData.save_field.resultCount);
			TimeManager.GetInstance().m_Timer = 0.5f;
			game.Until(() => game.Show().Contains("panel Panel ResultClear"));
			// Ending this game with 0 does not beat 200, so no new record is shown.
			Assert.DoesNotContain("HighScore", game.Show());
			game.Run("click Button Retry");
			game.Until(() => game.Show().Contains("cues Ready"));
			Assert.DoesNotContain("ResultClear", game.Show());
			game.Until(() => !TimeManager.GetInstance().IsPause);
			TimeManager.GetInstance().m_Timer = 0.5f;
			game.Until(() => game.Show().Contains("panel Panel ResultClear"));
			game.Run("click Button Title", "wait 1.5");
			Assert.Equal("MENU", game.State);
			// Back at the menu, the game time is no longer shown.
			Assert.DoesNotContain("game time", game.Show());
		}
	}

	[Fact]
	public void Pause_StopsTheGameUntilClosedAndOffersRetryTitleAndHowTo()
	{
		using (Game game = StartSingle())
		{
			game.Run("touch PauseButton");
			Assert.Contains("panel Panel Pause Menu Portrait", game.Show());
			float time = TimeManager.GetInstance().m_Timer;
			game.Run("wait 1");
			// While paused, a second of waiting leaves the timer unchanged.
			Assert.Equal(time, TimeManager.GetInstance().m_Timer);
			Assert.True(PuzzleGenerator.GetInstance().IsPause);
			game.Run("click Panel Front/Button Close", "wait 1");
			// After Close the timer runs again.
			Assert.True(TimeManager.GetInstance().m_Timer < time);
			Assert.DoesNotContain("Pause Menu", game.Show());

			game.Run("touch PauseButton");
			Assert.Contains("panel Panel Pause Menu Portrait", game.Show());
			// After Close, escape opens the pause menu again, and from there HowTo opens its page.
			game.Run("click Panel Front/Button Close", "key escape", "click Panel Button/HowTo", "wait 0.5");
			Assert.Contains("panel Panel HowTo", game.Show());
			game.Run("click Page/Button Close", "wait 0.5");
			Assert.DoesNotContain("Panel HowTo", game.Show());
			game.Run("click Panel Button/Button Retry");
			game.Until(() => game.Show().Contains("cues Ready"));
			Assert.DoesNotContain("Pause Menu", game.Show());
			game.Until(() => !TimeManager.GetInstance().IsPause);
			// Escape pauses the retried game so that the Title button can be clicked.
			game.Run("key escape", "click Panel Button/Button Title", "wait 1.5");
			Assert.Equal("MENU", game.State);
		}
	}
}

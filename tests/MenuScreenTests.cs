/*
 * Tests the map menu, avatar select and sound settings by starting the game offline in this
 * process, driving it with clicks and waits, and reading the shown screen and the captured output.
 * Most tests seed a prefs file with a count of online wins and reach mode select through
 * ModeSelect. Several reopen the same prefs file in a second Game to check that a choice survives
 * a new start. Each using block disposes its game before the next one begins.
 */
using System.IO;
using Xunit;

/// <summary>
/// The map menu, avatar select and the sound settings.
/// </summary>
public class MenuScreenTests
{
	/// <summary>
	/// Writes a new prefs file whose custom save field holds only multiWin. The field's value is
	/// itself a JSON string, hence the escaped quotes: for 7 the inner string is {"multiWin":7}.
	/// </summary>
	private static string Prefs(int win)
	{
		string prefs = Game.NewPrefs();
		File.WriteAllText(prefs, "{\"9999_CustomSaveField\":\"{\\\"multiWin\\\":" + win + "}\"}");
		return prefs;
	}

	/// <summary>
	/// A null prefs gives the game a new file path. The 1.5 seconds after Start let mode select
	/// open. The caller owns and disposes the returned game.
	/// </summary>
	private static Game ModeSelect(string prefs)
	{
		Game game = new Game(prefs, "--offline");
		game.Launch();
		game.Run("click Button Start", "wait 1.5");
		return game;
	}

	[Fact]
	public void MapMenu_WithoutWins_ShowsTheFirstAreaAndWinsLeft()
	{
		using (Game game = ModeSelect(null))
		{
			game.Run("click Map Button", "wait 1.5");
			string screen = game.Show();
			// With no wins the map shows the first area's cat and mask, and one point is still
			// needed for the next area.
			Assert.Contains("state MAPMENU", screen);
			Assert.Contains("YouNeko: youneko_01\n  Mask: mask_02", screen);
			Assert.Contains("LeftWinCount: 1 more point to the next area", screen);
			game.Run("click Panel Map Menu Portrait/Button Back", "wait 1.5");
			Assert.Equal("MODESELECT", game.State);
		}
	}

	[Fact]
	public void MapMenu_WithWins_UnlocksTheReachedAreasWithTheirDialogAndAchievements()
	{
		// With 7 wins, reaching mode select unlocks areas. The dialog and the achievements arrive
		// over frames, so the test waits for the dialog rather than for a fixed time.
		using (Game game = ModeSelect(Prefs(7)))
		{
			game.Until(() => game.Show().Contains("Message: New area: Station!"));
			Assert.Contains("Achievement unlocked: ACHIEVEMENT_ID_1", game.Output);
			Assert.Contains("Achievement unlocked: ACHIEVEMENT_ID_2", game.Output);
			game.Run("click Panel Dialog/Scale/Button OK", "wait 0.5");
			Assert.DoesNotContain("Panel Dialog", game.Show());
			game.Run("click Map Button", "wait 1.5");
			string screen = game.Show();
			Assert.Contains("YouNeko: youneko_06\n  Mask: mask_07", screen);
			// With 7 wins the next area is still 3 points away.
			Assert.Contains("LeftWinCount: 3 more points to the next area", screen);
		}
		// With 25 wins every area is reached, so the counter shows the closing text instead of a
		// number.
		using (Game game = ModeSelect(Prefs(25)))
		{
			game.Until(() => game.Output.Contains("Achievement unlocked: ACHIEVEMENT_ID_3"));
			game.Run("wait 2", "click Map Button", "wait 1.5");
			Assert.Contains("LeftWinCount: Every area is yours!", game.Show());
		}
	}

	[Fact]
	public void AvatarSelect_ChoosesAnUnlockedAvatarAndKeepsIt()
	{
		// The prefs path is kept so that the second start reads what the first one saved.
		string prefs = Prefs(3);
		using (Game game = ModeSelect(prefs))
		{
			game.Run("click Avatar", "wait 1.5");
			string screen = game.Show();
			// With 3 wins the first avatar is chosen, the second is unlocked but off, and the
			// third is locked.
			Assert.Contains("[0_Button]\n  Background: avatar_1_on\n  [1_Button]\n  Background: avatar_2_off\n  [2_Button]\n  Background: avatar_3_lock", screen);
			// Clicking the locked avatar only prints that the button is disabled.
			Assert.Contains("disabled", game.Run("click 2_Button"));
			game.Run("click Panel Avatar Select Portrait/Button Back", "wait 1.5");
			Assert.Contains("[Avatar]: avatar_1_on", game.Show());
			game.Run("click Avatar", "wait 1.5", "click 1_Button", "wait 1.5");
			Assert.Contains("[Avatar]: avatar_2_on", game.Show());
		}
		using (Game game = ModeSelect(prefs))
		{
			// Straight after reaching mode select, the second start shows the avatar chosen
			// before.
			Assert.Contains("[Avatar]: avatar_2_on", game.Show());
		}
	}

	[Fact]
	public void Sound_SwitchedOff_SilencesTheMusicAcrossAStart()
	{
		string prefs = Game.NewPrefs();
		using (Game game = new Game(prefs, "--offline"))
		{
			game.Launch();
			game.Run("click Panel Title Portrait/Sound");
			Assert.Contains("BGM: ON", game.Show());
			// Switching BGM off leaves SE on.
			game.Run("click Button BGM");
			Assert.Contains("BGM: OFF\n  SE: ON", game.Show());
			game.Run("click Panel Sound/Button Close");
			Assert.DoesNotContain("Panel Sound", game.Show());
		}
		using (Game game = new Game(prefs, "--offline"))
		{
			game.Launch();
			// After the restart, the captured output of a whole single start contains no BGM cue,
			// but the SE cue for ready still plays.
			string output = game.Run("click Button Start", "wait 1.5", "click Single", "wait 4");
			Assert.DoesNotContain("BGM", output);
			Assert.Contains("SE EF_READY", output);
		}
	}
}

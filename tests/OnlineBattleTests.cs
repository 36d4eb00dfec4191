/*
 * Tests online play against a local test server on a free port, with a Peer acting as the second
 * player over the socket protocol. StartBattle takes a game from the title through matching to a
 * running battle. It waits until the game holds a room status, connects the peer, waits for the
 * room proposal that arrives as command 10, and accepts it. It then waits until the timer runs and
 * the board is settled. Tests paint cells, drag chains, read the game messages the peer received
 * by type, and send typed messages back to drive replays, attacks and the end. Error paths run
 * offline or stop the server during matching.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Matching, the versus screen, the battle against a peer driven by the test, the result and the error paths.
/// </summary>
public class OnlineBattleTests
{
	/// <summary>
	/// Writes both the system save's user name and the custom save's win and lose counts, each as a
	/// JSON string inside the outer object. The name is inserted as is, so it has to be plain text
	/// without quotes or backslashes.
	/// </summary>
	internal static string Prefs(string name, int win, int lose)
	{
		string prefs = Game.NewPrefs();
		File.WriteAllText(prefs, "{\"9999_SystemSaveData\":\"{\\\"UserName\\\":\\\"" + name + "\\\"}\",\"9999_CustomSaveField\":\"{\\\"multiWin\\\":" + win + ",\\\"multiLose\\\":" + lose + "}\"}");
		return prefs;
	}

	/// <summary>
	/// No wait follows Multi, so each caller waits for the state it needs.
	/// </summary>
	private static void PressMulti(Game game)
	{
		game.Launch();
		game.Run("click Button Start", "wait 1.5", "click Multi");
	}

	/// <summary>
	/// Matches the game with the peer and runs until the battle's timer runs.
	/// </summary>
	internal static Peer StartBattle(Game game, Server server)
	{
		PressMulti(game);
		// Waiting for a room status means the game has joined before the peer connects. The game's
		// uid sorts first, so it owns the room and sends the proposal.
		game.Until(() => WebSocketManager.I.RoomStatus != null);
		Peer peer = new Peer(server.Url, "Rival");
		game.Until(() => peer.Bodies(10).Count > 0);
		// The peer copies the latest proposal and fills in the second player. The record of 1 win
		// and 3 losses is what the versus screen shows for the rival.
		peer.AcceptMatch(1, 3);
		// The battle counts as started once the timer is unpaused and every panel rests in one of
		// the 49 cells of the 7 by 7 board.
		game.Until(() => !TimeManager.GetInstance().IsPause && PuzzleGenerator.GetInstance().m_PuzzleList.All(i => i.GetIndex() < 49 && i.m_State == PuzzleState.STAY));
		return peer;
	}

	/// <summary>
	/// First throws if no panel holds that cell.
	/// </summary>
	private static PuzzleItem At(int cell)
	{
		return PuzzleGenerator.GetInstance().m_PuzzleList.First(i => i.GetIndex() == cell);
	}

	/// <summary>
	/// Builds a whole-board kinds array: 49 copies of one kind's value.
	/// </summary>
	private static int[] Board(int value)
	{
		return Enumerable.Repeat(value, 49).ToArray();
	}

	[Fact]
	public void Matching_TypesATipThenShowsBothPlayersThenStartsTheGame()
	{
		using (Server server = new Server())
		using (Game game = new Game(Prefs("Alice", 3, 1), "--server", server.Url))
		{
			PressMulti(game);
			// For six seconds no peer exists, so the matching screen types its tip and shows the
			// loader.
			game.Run("wait 6");
			Assert.Contains("state MATCHING", game.Show());
			Assert.Contains("Tips: Trace panels of one colour to clear them.", game.Show());
			Assert.Contains(Commands.Find("Loader").transform.Cast<Transform>(), t => t.gameObject.activeSelf);
			using (Peer peer = new Peer(server.Url, "Rival"))
			{
				game.Until(() => peer.Bodies(10).Count > 0);
				peer.AcceptMatch(1, 3);
				game.Until(() => game.Show().Contains("Label Name: Rival"));
				string screen = game.Show();
				// Alice's record of 3 wins and 1 loss goes with badge_4.
				Assert.Contains("Label Name: Alice\n  Label Record Win: 3\n  Label Record Lose: 1", screen);
				Assert.Contains("Badge: badge_4", screen);
				Assert.Contains("Label Name: Rival\n  Label Record Win: 1\n  Label Record Lose: 3", screen);
				// The rival's avatarIndex of 2 shows as avatar_3, and its record goes with
				// badge_1.
				Assert.Contains("Avatar: avatar_3_on\n  Badge: badge_1", screen);
				game.Until(() => game.State == "GAME");
			}
		}
	}

	[Fact]
	public void Battle_SendsAndReplaysChainsAttacksAndEndsWithTheCountedResult()
	{
		string prefs = Prefs("Alice", 0, 0);
		using (Server server = new Server())
		using (Game game = new Game(prefs, "--server", server.Url))
		using (Peer peer = StartBattle(game, server))
		{
			foreach (int cell in new[] { 0, 1, 2, 3, 4 })
			{
				// Five panels in a row of one kind make a chain that counts as an attack.
				At(cell).SetSprite(PuzzleKind.PANEL_02);
			}
			game.Run("drag 0 1 2 3 4");
			game.Until(() => peer.Messages(1).Count == 1);
			// A chain sends a type 1 message: the 5 destroyed cells, all 49 kinds of the board
			// after the chain, and the current score.
			Assert.Equal(5, peer.Messages(1)[0]["destroyed"].AsArray().Count);
			Assert.Equal(49, peer.Messages(1)[0]["kinds"].AsArray().Count);
			Assert.Equal(Player.GetScore(), (int)peer.Messages(1)[0]["score"]);

			// The rival's type 1 message replays on the rival board (WipeController), turning
			// every panel to PANEL_03. Its score of 500 pops up by the rival's avatar, and its
			// five-panel chain sends an obstacle onto our board.
			peer.SendGameMessage(1, 500, new[] { 0, 1, 2, 3, 4 }, Enumerable.Range(0, 49).ToArray(), Board((int)PuzzleKind.PANEL_03));
			game.Until(() => WipeController.GetInstance().m_PuzzleList.All(i => i.m_Kind == PuzzleKind.PANEL_03));
			Assert.Contains(Commands.Find("RivalAvatar/Popup").transform.Cast<Transform>(), t => t.GetComponent<exSpriteFont>().text == "+500");
			game.Until(() => PuzzleGenerator.GetInstance().m_PuzzleList.Any(i => i.m_Kind == PuzzleKind.PANEL_OBSTACLE));

			// Shortening the timer to half a second ends the battle. The game then sends a type 3
			// message, and the peer answers with a final score of 100, below our chain's score, so
			// the game is won.
			TimeManager.GetInstance().m_Timer = 0.5f;
			game.Until(() => peer.Messages(3).Count == 1);
			peer.SendGameMessage(3, 100, new int[0], new int[0], new int[0]);
			game.Until(() => game.Show().Contains("Title: result_win"));
			string screen = game.Show();
			Assert.Contains("Label Score: " + Player.GetScore() + "\n  Label Rival Score: 100\n  Label Win: 1\n  Label Lose: 0", screen);
			// Pointing PlayerPrefs at the same file lets SaveData read the win count that the game
			// stored.
			PlayerPrefs.FilePath = prefs;
			Assert.Equal(1, SaveData.Read<CustomSaveData.CustomSaveField>("CustomSaveField").multiWin);
			game.Until(() => game.Show().Contains("[Button Multi]"));
			game.Run("click Button Multi");
			game.Until(() => game.State == "MATCHING");
			// After the rematch, the private delegate onRepliedGameStatus must hold exactly one
			// handler; a second one would mean the earlier match's subscription was kept.
			Assert.Single(((System.Delegate)typeof(WebSocketManager).GetField("onRepliedGameStatus", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(WebSocketManager.I)).GetInvocationList());
			using (Peer third = new Peer(server.Url, "Carol"))
			{
				// A new peer receiving a proposal shows that the game is matching again.
				game.Until(() => third.Bodies(10).Count > 0);
			}
		}
	}

	[Fact]
	public void Battle_LostToAHigherRivalScoreAndTitleReturns()
	{
		using (Server server = new Server())
		using (Game game = new Game(Prefs("Alice", 2, 0), "--server", server.Url))
		using (Peer peer = StartBattle(game, server))
		{
			// No chain is made, so our score stays 0. The rival's 100 wins, and the record goes
			// from 2 wins and 0 losses to 2 and 1.
			TimeManager.GetInstance().m_Timer = 0.5f;
			game.Until(() => peer.Messages(3).Count == 1);
			peer.SendGameMessage(3, 100, new int[0], new int[0], new int[0]);
			game.Until(() => game.Show().Contains("Title: result_lose"));
			Assert.Contains("Label Score: 0\n  Label Rival Score: 100\n  Label Win: 2\n  Label Lose: 1", game.Show());
			game.Until(() => game.Show().Contains("[Button Title]"));
			game.Run("click Button Title", "wait 1.5");
			Assert.Equal("MENU", game.State);
		}
	}

	[Fact]
	public void Messages_AShortChainIsNoAttackAndABlastSendsACharacter()
	{
		using (Server server = new Server())
		using (Game game = new Game(Prefs("Alice", 0, 0), "--server", server.Url))
		using (Peer peer = StartBattle(game, server))
		{
			At(0).SetSprite(PuzzleKind.PANEL_04);
			At(1).SetSprite(PuzzleKind.PANEL_04);
			At(24).SetSprite(PuzzleKind.PANEL_BOMB_SQUARE);
			// A two-panel chain still sends a type 1 message. Touching the square bomb sends a
			// type 2 message whose 9 destroyed cells are the bomb's 3 by 3 area.
			game.Run("drag 0 1", "touch cell 24");
			game.Until(() => peer.Messages(2).Count == 1);
			Assert.Equal(2, peer.Messages(1)[0]["destroyed"].AsArray().Count);
			Assert.Equal(9, peer.Messages(2)[0]["destroyed"].AsArray().Count);

			// A type 1 message with only 4 destroyed cells is not an attack, so no obstacle
			// appears within a second.
			peer.SendGameMessage(1, 100, new[] { 0, 1, 2, 3 }, Enumerable.Range(0, 49).ToArray(), Board(0));
			game.Run("wait 1");
			Assert.DoesNotContain(PuzzleGenerator.GetInstance().m_PuzzleList, i => i.IsObstaclePanel(i.m_Kind));
			// A type 2 message, even with 3 cells, sends a character into Charas and then an
			// obstacle.
			peer.SendGameMessage(2, 200, new[] { 10, 11, 12 }, Enumerable.Range(0, 49).ToArray(), Board(0));
			game.Until(() => Commands.Find("Charas").GetComponentsInChildren<BattleChara>().Length > 0);
			Transform chara = Commands.Find("Charas").GetComponentsInChildren<BattleChara>()[0].transform;
			game.Until(() => PuzzleGenerator.GetInstance().m_PuzzleList.Any(i => i.m_Kind == PuzzleKind.PANEL_OBSTACLE));
			PuzzleItem obstacle = PuzzleGenerator.GetInstance().m_PuzzleList.First(i => i.m_Kind == PuzzleKind.PANEL_OBSTACLE);

			// The character leaves the stage while our attack flies; the attack still ends back in hiding.
			game.Until(() => chara.localPosition.x < -300f);
			// The five chain cells are taken from the row that does not hold the obstacle: cells 7
			// to 11 if the obstacle sits in cells 0 to 6, otherwise cells 0 to 4.
			int[] cells = Enumerable.Range(obstacle.GetIndex() < 7 ? 7 : 0, 5).ToArray();
			foreach (int cell in cells)
			{
				At(cell).SetSprite(PuzzleKind.PANEL_05);
			}
			Transform attacker = Commands.Find("AttackChara").transform;
			// The attacker's resting height is recorded so the test can check that it comes back
			// to it.
			float hidden = attacker.localPosition.y;
			game.Run("drag " + string.Join(" ", cells), "wait 2");
			Assert.False(chara.gameObject.activeSelf);
			Assert.Equal(hidden, attacker.localPosition.y);

			// An obstacle left for five seconds turns back once; a kind it takes after that stays.
			game.Until(() => obstacle.m_Kind != PuzzleKind.PANEL_OBSTACLE);
			// The obstacle is given a kind other than the one it turned back into, so the
			// assertion can tell whether the new kind held.
			PuzzleKind kind = obstacle.m_Kind == PuzzleKind.PANEL_01 ? PuzzleKind.PANEL_02 : PuzzleKind.PANEL_01;
			obstacle.SetSprite(kind);
			game.Run("wait 1");
			Assert.Equal(kind, obstacle.m_Kind);
		}
	}

	[Fact]
	public void Matching_ErrorsAndCloseReturnToTheTitle()
	{
		using (Game game = new Game(Prefs("Alice", 0, 0), "--offline"))
		{
			// Offline, pressing Multi shows the network error and stays on mode select.
			PressMulti(game);
			Assert.Contains("Native: ShowMessage Network error", game.Output);
			Assert.Equal("MODESELECT", game.State);
		}
		using (Server server = new Server())
		using (Game game = new Game(Prefs("Alice", 0, 0), "--server", server.Url))
		{
			PressMulti(game);
			game.Run("wait 1.5", "click Panel Matching Portrait/Button Close", "wait 1.5");
			Assert.Equal("MENU", game.State);
		}
		// This server is not in a using block because the test stops it mid-match to drop the
		// game's connection.
		Server dropping = new Server();
		using (Game game = new Game(Prefs("Alice", 0, 0), "--server", dropping.Url))
		{
			PressMulti(game);
			game.Until(() => WebSocketManager.I.RoomStatus != null);
			dropping.Dispose();
			game.Until(() => game.Output.Contains("Native: ShowMessage Network error"));
			game.Run("wait 1.5");
			// After the network error and 1.5 seconds, the game is back at the menu.
			Assert.Equal("MENU", game.State);
		}
	}
}

/*
 * Tests the ranking flow against a local test server: the user name dialog that appears when no
 * name is saved, the list ordered by wins, and the offline error. Games opened one after another
 * within a test share one server, so names registered by earlier games appear in later lists. The
 * first test also reuses one prefs file to check that a registered name is kept.
 */
using Xunit;

/// <summary>
/// The user name dialog and the ranking screen, against the stand-in server.
/// </summary>
public class RankingTests
{
	[Fact]
	public void Ranking_WithoutAName_AsksForOneAndKeepsIt()
	{
		string prefs = Game.NewPrefs();
		using (Server server = new Server())
		{
			using (Game game = new Game(prefs, "--server", server.Url))
			{
				game.Launch();
				// Cancel closes the name dialog without opening the ranking. Opening the ranking
				// again brings the dialog back.
				game.Run("click Panel Title Portrait/Ranking", "click Panel Register Ranking Portrait/Button Cancel");
				Assert.DoesNotContain("Register Ranking", game.Show());
				game.Run("click Panel Title Portrait/Ranking", "wait 0.1");
				Assert.Contains("panel Panel Register Ranking Portrait", game.Show());
				// OK with an empty input shows a native message, and the dialog stays open.
				Assert.Contains("Native: ShowMessage User name | Please enter a user name. | OK", game.Run("click Button OK"));
				Assert.Contains("panel Panel Register Ranking Portrait", game.Show());
				// Registering Alice with no wins puts her first in the list with 0.
				game.Run("type Input Alice", "click Button OK");
				game.Until(() => game.Show().Contains("List: 1. Alice 0"));
				Assert.Contains("MyScore: Alice 0", game.Show());
				Assert.Equal("RANKING", game.State);
			}
			// The second start reads the saved name, so the ranking opens without the dialog.
			using (Game game = new Game(prefs, "--server", server.Url))
			{
				game.Launch();
				game.Run("click Panel Title Portrait/Ranking");
				game.Until(() => game.State == "RANKING");
				Assert.DoesNotContain("Register Ranking", game.Show());
			}
		}
	}

	[Fact]
	public void Ranking_ListsPlayersByTheirWinsAndGoesBack()
	{
		using (Server server = new Server())
		{
			// Bob with 2 wins registers first and Carol with 5 second. Only on Carol's turn does
			// the server hold both, and the list puts her first.
			foreach (string[] player in new[] { new[] { "Bob", "2" }, new[] { "Carol", "5" } })
			{
				string prefs = Game.NewPrefs();
				System.IO.File.WriteAllText(prefs, "{\"9999_SystemSaveData\":\"{\\\"UserName\\\":\\\"" + player[0] + "\\\"}\",\"9999_CustomSaveField\":\"{\\\"multiWin\\\":" + player[1] + "}\"}");
				using (Game game = new Game(prefs, "--server", server.Url))
				{
					game.Launch();
					game.Run("click Panel Title Portrait/Ranking");
					game.Until(() => game.Show().Contains("List: 1."));
					if (player[0] == "Carol")
					{
						Assert.Contains("List: 1. Carol 5\n2. Bob 2", game.Show());
						game.Run("click Panel Ranking Portrait/Button Back", "wait 1.5");
						Assert.Equal("MENU", game.State);
					}
				}
			}
		}
	}

	[Fact]
	public void Ranking_Offline_ShowsTheNetworkErrorAndReturns()
	{
		string prefs = Game.NewPrefs();
		// A saved name makes the ranking go straight to the request, which fails offline.
		System.IO.File.WriteAllText(prefs, "{\"9999_SystemSaveData\":\"{\\\"UserName\\\":\\\"Dave\\\"}\"}");
		using (Game game = new Game(prefs, "--offline"))
		{
			game.Launch();
			Assert.Contains("Native: ShowMessage Network error", game.Run("click Panel Title Portrait/Ranking", "wait 1"));
			game.Run("wait 1.5");
			Assert.Equal("MENU", game.State);
		}
	}
}

/*
 * Drives the game through a Game harness, launched offline or against a Server given a status
 * word, and checks its State and the text that Show renders. Run feeds scripted commands such as
 * click, wait and key, and returns their output, which the tests search for native calls and
 * opened URLs. One test keeps a single prefs store across launches to reach the same-day rules.
 */
using System.Linq;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

/// <summary>
/// Launch, the title menu and mode select.
/// </summary>
public class TitleMenuTests
{
	[Fact]
	public void LaunchOffline_OpensTheTitleMenu()
	{
		// An offline launch has no server to ask, so the title menu opens at once and no web view
		// is shown.
		using (Game game = new Game(null, "--offline"))
		{
			game.Launch();
			string screen = game.Show();
			Assert.Contains("state MENU", screen);
			Assert.Contains("panel Panel Title Portrait", screen);
			Assert.Contains("[Button Start]", screen);
			Assert.DoesNotContain("webview", screen);
		}
	}

	[Fact]
	public void LaunchOnline_ShowsTheFortuneTellingUntilClosed()
	{
		// Under status ALWAYS the launch stops at the fortune-telling web view, and the menu opens
		// only after its close button is clicked.
		using (Server server = new Server("ALWAYS"))
		using (Game game = new Game(null, "--server", server.Url))
		{
			game.Launch();
			Assert.Equal("FORTUNETELLING", game.State);
			Assert.Contains("webview " + server.Url + "/ads/fortune?app=jp.brarovik.ennawabari&window=portrait&market=google_play", game.Show());
			// A web view message holding a URL is opened externally, while plain text produces no
			// OpenURL.
			Assert.Contains("OpenURL: http://page.example/", game.Run("webview http://page.example/"));
			Assert.DoesNotContain("OpenURL", game.Run("webview just text"));
			game.Run("click Panel FortuneTelling/Button Close");
			Assert.Equal("MENU", game.State);
			Assert.DoesNotContain("ads/fortune", game.Show());
		}
	}

	[Fact]
	public void LaunchAgainTheSameDay_GoesToTheMenuUnlessAlways()
	{
		// All three launches share these prefs: the first DAY launch shows the fortune, the second
		// DAY launch goes to the menu, and ALWAYS shows it again despite the earlier visit.
		string prefs = Game.NewPrefs();
		string[] expected = { "FORTUNETELLING", "MENU", "FORTUNETELLING" };
		string[] status = { "DAY", "DAY", "ALWAYS" };
		for (int i = 0; i < 3; i++)
		{
			using (Server server = new Server(status[i]))
			using (Game game = new Game(prefs, "--server", server.Url))
			{
				game.Launch();
				Assert.Equal(expected[i], game.State);
			}
		}
	}

	/// <summary>
	/// The interstitial check ends, keeping the state it had, and the first screen opens.
	/// </summary>
	[Fact]
	public void LaunchWithAnAnswerWithoutStatus_OpensTheFirstScreen()
	{
		// Port 0 lets the system choose a free port, and Urls only holds the bound address once
		// StartAsync has finished.
		WebApplication server = WebApplication.Create(new[] { "--urls", "http://127.0.0.1:0" });
		server.MapGet("/ads/intchk", () => "{}");
		server.StartAsync().Wait();
		using (Game game = new Game(null, "--server", server.Urls.First()))
		{
			game.Launch();
			// An empty JSON answer carries no status, so either first screen is accepted.
			Assert.Contains(game.State, new[] { "MENU", "FORTUNETELLING" });
		}
		server.StopAsync().Wait();
	}

	[Fact]
	public void TitleMenu_TweensTheLogoAndOpensTheHeaderAd()
	{
		using (Server server = new Server("DISABLE"))
		using (Game game = new Game(null, "--server", server.Url))
		{
			game.Launch();
			Transform logo = Commands.Find("Logo").transform;
			// Scale is sampled at 1.8 and 3.6 seconds: above 1.04 mid-tween, back under 1.01 after
			// it.
			game.Run("wait 1.8");
			Assert.True(logo.localScale.x > 1.04f);
			game.Run("wait 1.8");
			Assert.True(logo.localScale.x < 1.01f);
			Assert.Contains("webview " + server.Url + "/ads/create?app=jp.brarovik.ennawabari&window=portrait&market=google_play margins 0,0,0,720", game.Show());
		}
	}

	[Fact]
	public void HowTo_PagesForwardAndBackAndCloses()
	{
		using (Game game = new Game(null, "--offline"))
		{
			game.Launch();
			game.Run("click Panel Title Portrait/HowTo", "wait 0.5");
			Assert.Contains("Sprite: bg_howto00\n  [Button Close]\n  Sprite (icon_nowpage): icon_nowpage\n  Sprite (icon_page): icon_page\n  Sprite (icon_page): icon_page", game.Show());
			// From page 00, Next, Next, Prev ends on page 01, so the second page indicator is the
			// current one.
			game.Run("click Next", "wait 1.2", "click Next", "wait 1.2", "click Prev", "wait 1.2");
			Assert.Contains("Sprite: bg_howto01\n  [Button Close]\n  Sprite (icon_page): icon_page\n  Sprite (icon_nowpage): icon_nowpage\n  Sprite (icon_page): icon_page", game.Show());
			game.Run("click Button Close", "wait 1");
			Assert.DoesNotContain("Panel HowTo", game.Show());
			Assert.Contains("Native: applicationQuit", game.Run("key escape"));
		}
	}

	[Fact]
	public void ModeSelect_ShowsTheRecordAndGoesBack()
	{
		using (Game game = new Game(null, "--offline"))
		{
			game.Launch();
			game.Run("click Button Start", "wait 1.5");
			string screen = game.Show();
			Assert.Contains("state MODESELECT", screen);
			// A fresh offline save shows a zero record along with these starting avatar, badge,
			// honor and mask values.
			foreach (string line in new[] { "[Avatar]: avatar_1_on", "Label Win: 0", "Label Lose: 0", "Badge: badge_0", "Label Honor: Kitten", "YouNeko: youneko_01", "Mask: mask_02", "LeftWinCount: 1 more point to the next area" })
			{
				Assert.Contains(line, screen);
			}
			game.Run("click Back", "wait 1.5");
			Assert.Equal("MENU", game.State);
		}
	}
}

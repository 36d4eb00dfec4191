/*
 * Tests the share screen's posts from the title, from a single-player result and from an online
 * result, along with Google+ sign-in and the achievements. Every post is read from the captured
 * output. Twitter shows as an OpenURL of an escaped intent text, Line as a native OpenURL, and
 * Facebook as one line joining the title, the link and the text. Passing --installed with the Line
 * package name makes the Line buttons appear.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The SNS screen's posts from the title and from the results, Google+ and the achievements.
/// </summary>
public class SharingTests
{
	/// <summary>
	/// Without this name given to --installed, the Line buttons are not shown, as the second game
	/// in the first test checks.
	/// </summary>
	private const string LINE = "jp.naver.line.android";
	private const string LINK = "http://store.example/apps/jp.brarovik.ennawabari";

	/// <summary>
	/// Clicks the three post buttons in turn and returns everything they printed.
	/// </summary>
	private static string PostAll(Game game)
	{
		return game.Run("click Panel SNS/Twitter", "click Panel SNS/Line", "click Panel SNS/Facebook");
	}

	[Fact]
	public void FromTheTitle_EachPostCarriesTheTitleTextAndTheLink()
	{
		using (Game game = new Game(null, "--offline", "--installed", LINE))
		{
			game.Launch();
			Assert.Contains("[Line]", game.Show());
			game.Run("click Panel Title Portrait/SNS");
			string posts = PostAll(game);
			// The tweet ends with the hashtag on a new line, the Line text has no hashtag, and the
			// Facebook text keeps a trailing space.
			Assert.Contains("OpenURL: https://twitter.com/intent/tweet?text=" + Uri.EscapeDataString("Chain the cats in Panel Cats! " + LINK + "\n#panelcats"), posts);
			Assert.Contains("Native: OpenURL line://msg/text/" + Uri.EscapeDataString("Chain the cats in Panel Cats! " + LINK), posts);
			Assert.Contains("Facebook: Panel Cats | " + LINK + " | Chain the cats in Panel Cats! ", posts);
			game.Run("click Panel SNS/GooglePlus");
			Assert.Contains("Native: postGooglePlus Chain the cats in Panel Cats! " + LINK, game.Run("click Panel GooglePlus/Share"));
		}
		using (Game game = new Game(null, "--offline"))
		{
			game.Launch();
			Assert.DoesNotContain("[Line]", game.Show());
			game.Run("click Panel Title Portrait/SNS");
			Assert.DoesNotContain("[Line]", game.Show());
		}
	}

	[Fact]
	public void FromASingleResult_ThePostsCarryTheScore()
	{
		using (Game game = new Game(null, "--offline", "--installed", LINE))
		{
			game.Launch();
			game.Run("click Button Start", "wait 1.5", "click Single");
			game.Until(() => !TimeManager.GetInstance().IsPause);
			// The score is added directly before the timer is cut, so the result shows 1200
			// without any chain.
			Player.AddScore(1200);
			TimeManager.GetInstance().m_Timer = 0.5f;
			game.Until(() => game.Show().Contains("ResultClear"));
			game.Run("click Panel ResultClear/Button SNS");
			string posts = PostAll(game);
			Assert.Contains(Uri.EscapeDataString("I played Panel Cats! My score: 1200. Can you beat it? " + LINK), posts);
			Assert.Contains("Facebook: Panel Cats | " + LINK + " | I played Panel Cats! My score: 1200. Can you beat it? ", posts);
			game.Run("click Panel SNS/Button Close", "click Panel ResultClear/Button Title", "wait 1.5");
			// Back at the title, its own Line button posts the title text, not the last score.
			Assert.Contains("line://msg/text/" + Uri.EscapeDataString("Chain the cats in Panel Cats! " + LINK), game.Run("click Panel Title Portrait/Line"));
		}
	}

	[Fact]
	public void FromAnOnlineResult_ThePostsCarryTheWinsAndTheirHonor()
	{
		using (Server server = new Server())
		using (Game game = new Game(OnlineBattleTests.Prefs("Alice", 2, 0), "--server", server.Url, "--installed", LINE))
		using (Peer peer = OnlineBattleTests.StartBattle(game, server))
		{
			TimeManager.GetInstance().m_Timer = 0.5f;
			game.Until(() => peer.Messages(3).Count == 1);
			// The rival's final score of -1 loses to our 0, so 2 wins become 3. That count carries
			// the title Street Cat into the posts.
			peer.SendGameMessage(3, -1, new int[0], new int[0], new int[0]);
			game.Until(() => game.Show().Contains("[Button SNS]"));
			// The result's Line button posts directly; its SNS button opens the share screen with
			// the same text.
			Assert.Contains(Uri.EscapeDataString("Online battle! 3 wins, title: Street Cat. Challenge me! " + LINK), game.Run("click Panel Rank/Button Line"));
			game.Run("click Panel Background/Button SNS");
			Assert.Contains("Facebook: Panel Cats | " + LINK + " | Online battle! 3 wins, title: Street Cat. Challenge me! ", PostAll(game));
		}
	}

	[Fact]
	public void GooglePlus_SignsInToShareAndSignsOut()
	{
		using (Game game = new Game(null, "--offline"))
		{
			game.Launch();
			game.Run("click Panel Title Portrait/SNS");
			// Without a sign-in, the Google+ button signs in first and shows the panel with
			// SignOut; SignOut closes that panel.
			Assert.Contains("Native: signInGooglePlus", game.Run("click Panel SNS/GooglePlus"));
			Assert.Contains("[SignOut]", game.Show());
			Assert.Contains("Native: signOutGooglePlus", game.Run("click Panel GooglePlus/SignOut"));
			Assert.DoesNotContain("Panel GooglePlus", game.Show());
		}
	}

	[Fact]
	public void Achievements_AreListedOnlineAndRefusedOffline()
	{
		using (Server server = new Server())
		using (Game game = new Game(OnlineBattleTests.Prefs("Alice", 1, 0), "--server", server.Url))
		{
			game.Launch();
			// With 1 win, reaching mode select brings up a dialog that OK dismisses; Back then
			// returns to the title. The 2.1 seconds of waiting let the achievement list print.
			game.Run("click Button Start", "wait 1.5", "click Button OK", "click Back", "wait 1.5");
			game.Run("click Panel Title Portrait/Achievement", "wait 2.1");
			Assert.Contains("Achievements: ACHIEVEMENT_ID_1", game.Output);
		}
		using (Game game = new Game(null, "--offline"))
		{
			game.Launch();
			// Offline, the achievements are refused with the network error.
			Assert.Contains("Native: ShowMessage Network error", game.Run("click Panel Title Portrait/Achievement"));
		}
	}
}

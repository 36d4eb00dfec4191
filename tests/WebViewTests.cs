/*
 * Covers the web views opened from the title and pause menus: recommended apps, the privacy policy
 * and the paged pause-menu ads. Each is checked against a Server and, where tested, again offline.
 * Pause is the shared route into the pause menu.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Recommended apps, the privacy policy and the pause-menu ads, against the stand-in server.
/// </summary>
public class WebViewTests
{
	/// <summary>
	/// Starts a single game and presses escape only after TimeManager stops reporting a pause.
	/// </summary>
	private static void Pause(Game game)
	{
		game.Run("click Button Start", "wait 1.5", "click Single");
		game.Until(() => !TimeManager.GetInstance().IsPause);
		game.Run("key escape");
	}

	[Fact]
	public void RecommendedApps_OpenFromTheTitleAndThePauseMenuAndClose()
	{
		using (Server server = new Server())
		using (Game game = new Game(null, "--server", server.Url))
		{
			game.Launch();
			game.Run("click Panel Title Portrait/RecommendApplication");
			string screen = game.Show();
			// Opening the recommended apps hides the header ad, and closing them brings it back.
			Assert.Contains("webview " + server.Url + "/ads/recommend?app=jp.brarovik.ennawabari&window=portrait&market=google_play margins 0,0,0,96", screen);
			Assert.DoesNotContain("ads/create", screen);
			game.Run("click Panel RecommendApp/Button Close");
			screen = game.Show();
			Assert.DoesNotContain("ads/recommend", screen);
			Assert.Contains("ads/create", screen);

			Pause(game);
			game.Run("click Panel Button/RecommendApplication");
			Assert.Contains("ads/recommend", game.Show());
			// Closing and reopening checks that the panel can be shown again from the pause menu.
			game.Run("click Panel RecommendApp/Button Close", "click Panel Button/RecommendApplication");
			Assert.Contains("ads/recommend", game.Show());
		}
		using (Game game = new Game(null, "--offline"))
		{
			game.Launch();
			// Offline, the button shows a native network-error message instead of a web view.
			Assert.Contains("Native: ShowMessage Network error", game.Run("click Panel Title Portrait/RecommendApplication"));
			Assert.DoesNotContain("webview", game.Show());
		}
	}

	[Fact]
	public void PrivacyPolicy_OpensFromThePauseMenuWithoutAdsAndCloses()
	{
		using (Server server = new Server())
		using (Game game = new Game(null, "--server", server.Url))
		{
			game.Launch();
			Pause(game);
			// Ads are switched off natively while the privacy policy is open and switched on again
			// when it closes.
			Assert.Contains("Native: enableAds False", game.Run("click Panel Button/Pricy"));
			Assert.Contains("webview http://www.app-maker.example/app/privacypolicy/?app=jp.brarovik.ennawabari margins 0,0,0,96", game.Show());
			Assert.Contains("Native: enableAds True", game.Run("click Panel PrivacyPolicy/Button Close"));
			Assert.DoesNotContain("privacypolicy", game.Show());
		}
	}

	[Fact]
	public void PauseAds_PageThroughTheAdsAndOpenOne()
	{
		using (Server server = new Server())
		using (Game game = new Game(null, "--server", server.Url))
		{
			game.Launch();
			Pause(game);
			game.Until(() => game.Show().Contains("Text: App 1"));
			Assert.Contains("AdSprite]: texture 1x1", game.Show());
			game.Run("click PauseAds/Next");
			game.Until(() => game.Show().Contains("Text: App 2"));
			// From App 2, two Prev clicks pass App 1 and wrap around to App 3.
			game.Run("click PauseAds/Prev", "click PauseAds/Prev");
			game.Until(() => game.Show().Contains("Text: App 3"));
			string opened = game.Run("click PauseAds/AdSprite");
			Assert.Contains("OpenURL: " + server.Url + "/ads/app/3", opened);
			Assert.Contains("Native: TrackPageView /pause_ad/App 3", opened);
		}
		using (Game game = new Game(null, "--offline"))
		{
			game.Launch();
			Pause(game);
			game.Run("wait 1");
			Assert.DoesNotContain("AdSprite", game.Show());
			// Offline, no ads load, so the sprite is absent and Prev is inactive.
			Assert.Contains("error: no active Prev", game.Run("click Prev"));
		}
	}
}

// Stand-in for the platform plugin bridge (the device's native code): each action prints one line; the network, the
// installed packages and the Google+ sign-in are plain state that the start sets.
using System;
using System.Collections.Generic;

public static class MarketType
{
	public const int UC_Market = 2;
}

public static class Native
{
	/// <summary>Whether the device is online; the start's --offline clears it.</summary>
	public static bool Connected = true;

	/// <summary>Packages reported installed; the start's --installed adds one.</summary>
	public static readonly List<string> InstalledPackages = new List<string>();

	/// <summary>Whether the player is signed in to Google+.</summary>
	public static bool GooglePlus;

	private static void Print(string line) { Console.WriteLine("Native: " + line); }

	/// <summary>0, the build's own market.</summary>
	public static int GetMarketType() { return 0; }
	public static bool IsConnectedNetwork() { return Connected; }
	public static bool checkInstallPackage(string packageName) { return InstalledPackages.Contains(packageName); }
	public static bool isConnectedGooglePlus() { return GooglePlus; }

	public static void OpenURL(string url) { Print("OpenURL " + url); }
	public static void ProcessKillCommit() { Print("ProcessKillCommit"); }
	public static void SNSTrackPageView(string page) { Print("SNSTrackPageView " + page); }
	public static void TrackPageView(string page) { Print("TrackPageView " + page); }
	public static void ShowMessage(string title, string message, string buttonCaption) { Print("ShowMessage " + title + " | " + message + " | " + buttonCaption); }
	public static void applicationQuit() { Print("applicationQuit"); }
	public static void enableAds(bool enable) { Print("enableAds " + enable); }
	public static void goReview() { Print("goReview"); }
	public static void postGooglePlus(string message) { Print("postGooglePlus " + message); }

	public static void signInGooglePlus()
	{
		GooglePlus = true;
		Print("signInGooglePlus");
	}

	public static void signOutGooglePlus()
	{
		GooglePlus = false;
		Print("signOutGooglePlus");
	}

	public static void disconnectedGooglePlus()
	{
		GooglePlus = false;
		Print("disconnectedGooglePlus");
	}
}

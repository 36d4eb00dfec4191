// Stand-in for the game service sign-in and achievements: keeps the unlocked achievements and prints them.
using System;
using System.Collections.Generic;

public class GooglePlayGameService : Singleton<GooglePlayGameService>
{
	private readonly List<string> m_Unlocked = new List<string>();

	public void UnlockAchievement(string achievementId, float progress)
	{
		if (m_Unlocked.Contains(achievementId)) { return; }
		m_Unlocked.Add(achievementId);
		Console.WriteLine("Achievement unlocked: " + achievementId);
	}

	public void ShowAchievements()
	{
		Console.WriteLine("Achievements: " + string.Join(", ", m_Unlocked));
	}
}

using System;
using UnityEngine;

/// <summary>
/// The game's own save data (results, online record, unlocks) and the local best of the day, kept in PlayerPrefs.
/// </summary>
public static class CustomSaveData
{
	public class CustomSaveField
	{
		public int highScore;
		public bool reviewFlag;
		public int multiWin;
		public int multiLose;
		public int avatarIndex;
		public bool[] avatarUnlocked = new bool[4];
		public bool[] areaUnlocked = new bool[11];
		public int tipsIndex;
		public int resultCount;
	}

	public class CustomPrefsField
	{
		public int localHighScore;
		public string lastPostData;
	}

	private static CustomSaveField m_SaveField = new CustomSaveField();
	private static CustomPrefsField m_PrefsField = new CustomPrefsField();

	public static CustomSaveField save_field { get { return m_SaveField; } }
	public static CustomPrefsField prefs_field { get { return m_PrefsField; } }

	public static void Load()
	{
		m_SaveField = SaveData.Read<CustomSaveField>("CustomSaveField");
		m_PrefsField = SaveData.Read<CustomPrefsField>("CustomPrefsField");
	}

	public static void Save()
	{
		SaveData.Write("CustomSaveField", m_SaveField);
		SaveData.Write("CustomPrefsField", m_PrefsField);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// True when the local best was never posted, or not today.
	/// </summary>
	public static bool PrefsCheckPostDataOld()
	{
		DateTime posted;
		return !DateTime.TryParse(m_PrefsField.lastPostData, out posted) || posted.Date != DateTime.Now.Date;
	}
}

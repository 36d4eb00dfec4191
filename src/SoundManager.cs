using System;
using System.Collections.Generic;

/// <summary>
/// Plays sound effects and music by key, obeying the switches of the save data. There is no audio device: each
/// sound prints one line.
/// </summary>
public class SoundManager
{
	public enum SOUND_KIND
	{
		BGM_00,
	}

	private int m_LastHandle;
	private readonly Dictionary<int, string> m_Loops = new Dictionary<int, string>();
	private string m_BGM;

	/// <summary>
	/// Returns a new handle, never 0.
	/// </summary>
	public int PlaySE(string key, float volume = -1, float delay = 0, bool loop = false)
	{
		Print(SaveData.SystemSaveData.SE, "SE " + key);
		if (loop)
		{
			m_Loops[m_LastHandle + 1] = key;
		}
		return ++m_LastHandle;
	}

	/// <summary>
	/// Stops a looping sound effect.
	/// </summary>
	public void StopSE(int handle, float fadeTime = 0)
	{
		string key;
		if (m_Loops.Remove(handle, out key))
		{
			Print(SaveData.SystemSaveData.SE, "SE stop " + key);
		}
	}

	public void FadeBGM(string key, float fadeTime, SOUND_KIND kind)
	{
		m_BGM = key;
		Print(SaveData.SystemSaveData.BGM, "BGM " + key);
	}

	/// <summary>
	/// An empty key stops whatever music plays.
	/// </summary>
	public void StopBGM(string key, float fadeTime, SOUND_KIND kind)
	{
		if (m_BGM != null && (string.IsNullOrEmpty(key) || key == m_BGM))
		{
			Print(SaveData.SystemSaveData.BGM, "BGM stop " + m_BGM);
			m_BGM = null;
		}
	}

	public void PauseBGM(string key, bool pause, SOUND_KIND kind)
	{
		Print(SaveData.SystemSaveData.BGM, (pause ? "BGM pause " : "BGM resume ") + key);
	}

	/// <summary>
	/// After the BGM switch changed: the current music starts again when switched on.
	/// </summary>
	public void ApplySwitches()
	{
		if (m_BGM != null)
		{
			Print(SaveData.SystemSaveData.BGM, "BGM " + m_BGM);
		}
	}

	private static void Print(bool on, string line)
	{
		if (on)
		{
			Console.WriteLine(line);
		}
	}
}

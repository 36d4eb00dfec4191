using System;
using UnityEngine;

/// <summary>
/// The system save data, kept in PlayerPrefs.
/// </summary>
public static class SaveData
{
	public class SystemSaveDataModel
	{
		public string UserName;
		public DateTime OldPlayDate;
		public bool BGM = true;
		public bool SE = true;
	}

	private static SystemSaveDataModel m_SystemSaveData = new SystemSaveDataModel();

	public static SystemSaveDataModel SystemSaveData { get { return m_SystemSaveData; } }

	public static void Load()
	{
		m_SystemSaveData = Read<SystemSaveDataModel>("SystemSaveData");
	}

	public static void Save()
	{
		Write("SystemSaveData", m_SystemSaveData);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// The value under the save version's key, or a new one.
	/// </summary>
	public static T Read<T>(string key) where T : new()
	{
		string json = PlayerPrefs.GetString(Property.SaveVersion() + key, string.Empty);
		return json.Length == 0 ? new T() : JSONSerializer.Deserialize<T>(json);
	}

	public static void Write<T>(string key, T value)
	{
		PlayerPrefs.SetString(Property.SaveVersion() + key, JSONSerializer.Serialize(value));
	}
}

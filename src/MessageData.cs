/*
 * Holds one language's message table as a list of strings indexed by message id, plus a short
 * suffix for each language.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MessageData : DataClassBase
{
	public enum LANGUAGE
	{
		JAPAN,
		ENGLISH,
		KOREAN,
		CHINESE,
		MAX_NUM
	}

	/// <summary>
	/// The order must match LANGUAGE, because the enum value is used as the index. MAX_NUM has no
	/// entry.
	/// </summary>
	public static string[] language_suffix = new string[]
	{
		"ja",
		"en",
		"kr",
		"ch"
	};

	public MessageData.LANGUAGE language;

	public List<string> data = new List<string>();

	public static string GetCurrentSuffix(MessageData.LANGUAGE lang = MessageData.LANGUAGE.JAPAN)
	{
		return MessageData.language_suffix[(int)lang];
	}

	/// <summary>
	/// Returns an empty string for a null table or an id at or past Count, for example id 5 on a
	/// 5-entry list.
	/// </summary>
	public string GetString(int id)
	{
		if (this.data == null)
		{
			return string.Empty;
		}
		if (id >= this.data.Count)
		{
			return string.Empty;
		}
		return this.data[id];
	}
}

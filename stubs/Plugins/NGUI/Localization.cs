// Stand-in for NGUI's Localization: looks keys up in the loaded dictionary; a key with no entry gives the key itself.
using System.Collections.Generic;

public static class Localization
{
	static Dictionary<string, string[]> mDictionary = new Dictionary<string, string[]>();
	static string mLanguage = "Japanese";

	/// <summary>
	/// Key to one value per language; the "KEY" entry, when present, names the languages in column order.
	/// </summary>
	public static Dictionary<string, string[]> dictionary { get { return mDictionary; } }

	public static string language
	{
		get { return mLanguage; }
		set { mLanguage = value; }
	}

	public static bool Exists(string key)
	{
		return key != null && mDictionary.ContainsKey(key);
	}

	public static string Get(string key)
	{
		string[] values;
		if (key == null || !mDictionary.TryGetValue(key, out values) || values == null || values.Length == 0) return key;

		int index = 0;
		string[] languages;
		if (mDictionary.TryGetValue("KEY", out languages) && languages != null)
		{
			index = System.Array.IndexOf(languages, mLanguage);
			if (index < 0) index = 0;
		}
		return index < values.Length && values[index] != null ? values[index] : key;
	}

	public static string Format(string key, params object[] parameters)
	{
		return string.Format(Get(key), parameters);
	}
}

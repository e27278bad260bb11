// Stand-in for NGUI's Localization: on first use loads the game's table, the Resources text asset "Localization" (its
// first row "KEY" and the languages, then a "key,value…" row a line), as NGUI does, and looks keys up in it; a key with no
// entry gives the key itself.
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public static class Localization
{
	static Dictionary<string, string[]> mDictionary = new Dictionary<string, string[]>();
	static bool localizationHasBeenSet;
	static string mLanguage = "Japanese";

	/// <summary>
	/// Key to one value per language; the "KEY" entry, when present, names the languages in column order.
	/// </summary>
	public static Dictionary<string, string[]> dictionary
	{
		get
		{
			if (!localizationHasBeenSet) LoadDictionary();
			return mDictionary;
		}
	}

	public static string language
	{
		get { return mLanguage; }
		set { mLanguage = value; }
	}

	public static bool Exists(string key)
	{
		return key != null && dictionary.ContainsKey(key);
	}

	public static string Get(string key)
	{
		string[] values;
		if (key == null || !dictionary.TryGetValue(key, out values) || values == null || values.Length == 0) return key;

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

	static void LoadDictionary()
	{
		localizationHasBeenSet = true;
		var asset = Resources.Load<TextAsset>("Localization");
		if (asset != null) LoadCSV(asset.bytes);
	}

	// One "key,value[,value…]" row a line, a value holding commas in double quotes, "\n" for a line break, lines starting
	// with # left out.
	static void LoadCSV(byte[] bytes)
	{
		using (var reader = new StreamReader(new MemoryStream(bytes), Encoding.UTF8))
		{
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				if (line.Length == 0 || line.StartsWith("#")) continue;
				var fields = SplitRow(line);
				if (fields.Count < 2 || fields[0].Length == 0) continue;
				var values = new string[fields.Count - 1];
				for (int i = 1; i < fields.Count; ++i) values[i - 1] = fields[i].Replace("\\n", "\n");
				mDictionary[fields[0]] = values;
			}
		}
	}

	static List<string> SplitRow(string line)
	{
		var fields = new List<string>();
		var field = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < line.Length; ++i)
		{
			char c = line[i];
			if (quoted)
			{
				if (c == '"' && i + 1 < line.Length && line[i + 1] == '"')
				{
					field.Append('"');
					++i;
				}
				else if (c == '"') quoted = false;
				else field.Append(c);
			}
			else if (c == '"') quoted = true;
			else if (c == ',')
			{
				fields.Add(field.ToString());
				field.Length = 0;
			}
			else field.Append(c);
		}
		fields.Add(field.ToString());
		return fields;
	}
}

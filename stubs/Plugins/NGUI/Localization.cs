// Stand-in for NGUI's Localization: loads key,value tables and looks keys up in them; a key with no entry gives the key itself.
using System.Collections.Generic;
using System.IO;
using System.Text;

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

	/// <summary>
	/// Replaces the loaded entries with the rows of a table: one "key,value[,value…]" row a line, a value
	/// holding commas in double quotes, "\n" for a line break, lines starting with # left out.
	/// </summary>
	internal static bool LoadCSV(string text)
	{
		if (text == null) return false;
		mDictionary.Clear();
		using (var reader = new StringReader(text))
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
		return true;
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

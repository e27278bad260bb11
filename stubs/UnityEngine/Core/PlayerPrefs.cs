// Stand-in for UnityEngine.PlayerPrefs: values kept in a file under Engine.DataRoot.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;
		static string s_LoadedFrom;

		/// <summary>
		/// Unity keeps player prefs in platform storage (the registry on Windows, a plist on
		/// macOS), but this stub uses one text file and reads the values again whenever that path
		/// changes.
		/// </summary>
		static string FilePath
		{
			get { return Path.Combine(Engine.DataRoot, "PlayerPrefs.txt"); }
		}

		// One line each: type letter (i, f, s), tab, escaped key, tab, escaped value.
		static Dictionary<string, object> Values
		{
			get
			{
				var path = FilePath;
				if (s_Values != null && s_LoadedFrom == path)
					return s_Values;
				s_Values = new Dictionary<string, object>();
				s_LoadedFrom = path;
				if (File.Exists(path))
				{
					foreach (var line in File.ReadAllLines(path, Encoding.UTF8))
					{
						var parts = line.Split('\t');
						if (parts.Length != 3)
							continue;
						var key = Unescape(parts[1]);
						var text = Unescape(parts[2]);
						switch (parts[0])
						{
						case "i":
							s_Values[key] = int.Parse(text, CultureInfo.InvariantCulture);
							break;
						case "f":
							s_Values[key] = float.Parse(text, CultureInfo.InvariantCulture);
							break;
						default:
							s_Values[key] = text;
							break;
						}
					}
				}
				return s_Values;
			}
		}

		static string Escape(string s)
		{
			return s.Replace("%", "%25").Replace("\t", "%09").Replace("\n", "%0A").Replace("\r", "%0D");
		}

		static string Unescape(string s)
		{
			return s.Replace("%0D", "\r").Replace("%0A", "\n").Replace("%09", "\t").Replace("%25", "%");
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static void SetFloat(string key, float value)
		{
			Values[key] = value;
		}

		public static float GetFloat(string key)
		{
			return GetFloat(key, 0f);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value ?? "";
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static void Save()
		{
			var sb = new StringBuilder();
			foreach (var pair in Values)
			{
				string type, text;
				if (pair.Value is int)
				{
					type = "i";
					text = ((int)pair.Value).ToString(CultureInfo.InvariantCulture);
				}
				else if (pair.Value is float)
				{
					type = "f";
					text = ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture);
				}
				else
				{
					type = "s";
					text = (string)pair.Value;
				}
				sb.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(text)).Append('\n');
			}
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, sb.ToString(), new UTF8Encoding(false));
		}
	}
}

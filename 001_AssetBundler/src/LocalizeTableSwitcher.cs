using System.IO;
using UnityEngine;

/// <summary>
/// Loads the localization table of a language and makes it the current one.
/// </summary>
public static class LocalizeTableSwitcher
{
	/// <summary>
	/// The table is the Resources text asset named like the language's first file in
	/// Localizer.LocalizeFilePaths, e.g. "Localization_zh-tw" for TraditionalChinese. The language
	/// is set under its enum name, which Localizer.GetCurrentLanguage reads back.
	/// </summary>
	public static void SwitchTable(Localizer.Language language)
	{
		var table = Resources.Load<TextAsset>(Path.GetFileNameWithoutExtension(Localizer.LocalizeFilePaths[language][0]));
		if (table != null)
		{
			Localization.LoadCSV(table);
		}
		Localization.language = language.ToString();
	}
}

/// <summary>
/// Makes a language's localization table the current one.
/// </summary>
public static class LocalizeTableSwitcher
{
	/// <summary>
	/// The language is set under its enum name, the name Localizer.GetCurrentLanguage reads back;
	/// NGUI's Localization takes its table from then on.
	/// </summary>
	public static void SwitchTable(Localizer.Language language)
	{
		Localization.language = language.ToString();
	}
}

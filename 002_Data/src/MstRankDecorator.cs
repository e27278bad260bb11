/*
 * Formats a rank from master data as its localized category name and star text. The int and
 * MstRank overloads of CategoryName both end in the category switch. StarText gets a star count
 * from the rank level through MstRank.CalcRankStarValue, and RankText joins the two results.
 */
using Model;
using UnityEngine;

public class MstRankDecorator
{
	public MstRankDecorator()
	{
	}

	/// <summary>
	/// Looks the rank up with MstRank.FindByID using the value passed in, then names its category.
	/// </summary>
	public static string CategoryName(int rankLevel)
	{
		return MstRankDecorator.CategoryName(MstRank.FindByID(rankLevel));
	}

	public static string CategoryName(Model.MstRank mstRank)
	{
		return MstRankDecorator.CategoryName(mstRank.Category);
	}

	/// <summary>
	/// Each of the sixteen listed categories has a key; any other value logs an error and returns
	/// empty.
	/// </summary>
	public static string CategoryName(Model.MstRank.Categories category)
	{
		switch (category)
		{
			case Model.MstRank.Categories.Under:
			{
				return Localization.Get("MstRank.Category.Under");
			}
			case Model.MstRank.Categories.Lower:
			{
				return Localization.Get("MstRank.Category.Lower");
			}
			case Model.MstRank.Categories.Middle:
			{
				return Localization.Get("MstRank.Category.Middle");
			}
			case Model.MstRank.Categories.Upper:
			{
				return Localization.Get("MstRank.Category.Upper");
			}
			case Model.MstRank.Categories.Rich:
			{
				return Localization.Get("MstRank.Category.Rich");
			}
			case Model.MstRank.Categories.Viscount:
			{
				return Localization.Get("MstRank.Category.Viscount");
			}
			case Model.MstRank.Categories.Earl:
			{
				return Localization.Get("MstRank.Category.Earl");
			}
			case Model.MstRank.Categories.Wildgraf:
			{
				return Localization.Get("MstRank.Category.Wildgraf");
			}
			case Model.MstRank.Categories.Waldgraf:
			{
				return Localization.Get("MstRank.Category.Waldgraf");
			}
			case Model.MstRank.Categories.Raugraf:
			{
				return Localization.Get("MstRank.Category.Raugraf");
			}
			case Model.MstRank.Categories.Landgraf:
			{
				return Localization.Get("MstRank.Category.Landgraf");
			}
			case Model.MstRank.Categories.Burggraf:
			{
				return Localization.Get("MstRank.Category.Burggraf");
			}
			case Model.MstRank.Categories.Altgraf:
			{
				return Localization.Get("MstRank.Category.Altgraf");
			}
			case Model.MstRank.Categories.Reichsgraf:
			{
				return Localization.Get("MstRank.Category.Reichsgraf");
			}
			case Model.MstRank.Categories.Royal:
			{
				return Localization.Get("MstRank.Category.Royal");
			}
			case Model.MstRank.Categories.King:
			{
				return Localization.Get("MstRank.Category.King");
			}
		}
		Debug.LogError("MstRank.Category: invalid category.");
		return string.Empty;
	}

	public static string StarText(Model.MstRank mstRank)
	{
		string str;
		// Only star counts 1 to 5 have keys. Any other result logs an error with the value and
		// returns empty text without calling Localization.
		int stars = MstRank.CalcRankStarValue(mstRank.Level);
		switch (stars)
		{
			case 1:
			{
				str = "MstRank.Star1";
				break;
			}
			case 2:
			{
				str = "MstRank.Star2";
				break;
			}
			case 3:
			{
				str = "MstRank.Star3";
				break;
			}
			case 4:
			{
				str = "MstRank.Star4";
				break;
			}
			case 5:
			{
				str = "MstRank.Star5";
				break;
			}
			default:
			{
				Debug.LogError(string.Concat("StarValue does not found. : ", stars));
				return string.Empty;
			}
		}
		return Localization.Get(str);
	}

	/// <summary>
	/// Category text comes first and the stars follow. They are separated by a newline only when
	/// isNewLine is set; otherwise they are joined directly with no space.
	/// </summary>
	public static string RankText(Model.MstRank mstRank, bool isNewLine = false)
	{
		string str;
		if (isNewLine)
		{
			str = MstRankDecorator.CategoryName(mstRank);
			str = string.Concat(str, "\n");
			str = string.Concat(str, MstRankDecorator.StarText(mstRank));
		}
		else
		{
			str = MstRankDecorator.CategoryName(mstRank);
			str = string.Concat(str, MstRankDecorator.StarText(mstRank));
		}
		return str;
	}
}

/*
 * Holds the church search criteria and turns them into label text for the list and search screens.
 * Age is named only for pairs in ageRangeTable, and skills appear as a name plus one mark per
 * level.
 */
using Model;

public class ChurchSearchParameter
{
	public AvatarModel.Gender gender;

	public int ageMin;

	public int ageMax;

	public MstRank.Categories rankCategory;

	public Skill.Type skill1Type;

	public int skill1Level;

	public Skill.Type skill2Type;

	public int skill2Level;

	public Skill.Type skill3Type;

	public int skill3Level;

	public bool marriageActivity;

	/// <summary>
	/// The only age pairs that are shown as a range; the age selector builds one button per entry.
	/// </summary>
	public static ChurchAgeRange[] ageRangeTable = new ChurchAgeRange[6]
	{
		new ChurchAgeRange(18, 19),
		new ChurchAgeRange(20, 24),
		new ChurchAgeRange(25, 29),
		new ChurchAgeRange(30, 34),
		new ChurchAgeRange(35, 39),
		new ChurchAgeRange(40, 45)
	};

	public string AgeText
	{
		get
		{
			return AgeRangeText(ageMin, ageMax);
		}
	}

	public string RankCategoryText
	{
		get
		{
			return MstRankDecorator.CategoryName(rankCategory);
		}
	}

	public string Skill1Text
	{
		get
		{
			return SkillText(skill1Type, skill1Level);
		}
	}

	public string Skill2Text
	{
		get
		{
			return SkillText(skill2Type, skill2Level);
		}
	}

	public string Skill3Text
	{
		get
		{
			return SkillText(skill3Type, skill3Level);
		}
	}

	public ChurchSearchParameter()
	{
		// Off by default; the list view turns it on for its first criteria.
		marriageActivity = false;
	}

	/// <summary>
	/// Field-by-field copy, so the search window can edit criteria without touching the list view's
	/// object until a search starts.
	/// </summary>
	public ChurchSearchParameter(ChurchSearchParameter param)
	{
		gender = param.gender;
		ageMin = param.ageMin;
		ageMax = param.ageMax;
		rankCategory = param.rankCategory;
		skill1Type = param.skill1Type;
		skill1Level = param.skill1Level;
		skill2Type = param.skill2Type;
		skill2Level = param.skill2Level;
		skill3Type = param.skill3Type;
		skill3Level = param.skill3Level;
		marriageActivity = param.marriageActivity;
	}

	public static string AgeRangeText(int min, int max)
	{
		// A pair is named only on an exact match, so the 0,0 from the None choice, or a pair like
		// 18,24, falls back to the none text.
		foreach (ChurchAgeRange churchAgeRange in ageRangeTable)
		{
			if (churchAgeRange.min == min && churchAgeRange.max == max)
			{
				return Localization.Format("ChurchSearchParameter.AgeRangeText", min, max);
			}
		}
		return Localization.Get("ChurchSearchParameter.AgeRangeText.None");
	}

	public static string SkillText(Skill.Type type, int level)
	{
		string text = AvatarDecorator.SkillText(type);
		text += "\n";
		// Level 3 gives the skill name, a newline and three level marks; level 0 or below discards
		// the name and returns only the none text.
		if (level > 0)
		{
			for (int i = 0; i < level; i++)
			{
				text += Localization.Get("ChurchSearchParameter.SkillText.Level");
			}
		}
		else
		{
			text = Localization.Get("ChurchSearchParameter.SkillText.None");
		}
		return text;
	}
}

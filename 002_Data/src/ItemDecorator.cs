/// <summary>
/// Produces localized ability and skill names for items. Each ItemModel overload returns empty for
/// a null item and otherwise passes its Mst to the MstItem overload. PowerUpText chooses between
/// the ability text and the skill text, wrapping the skill name in a skill-name template.
/// </summary>
public class ItemDecorator
{
	public ItemDecorator()
	{
	}

	public static string PowerUpText(ItemModel item)
	{
		if (item == null)
		{
			return string.Empty;
		}
		return ItemDecorator.PowerUpText(item.Mst);
	}

	public static string PowerUpText(Model.MstItem mstItem)
	{
		if (mstItem == null)
		{
			return string.Empty;
		}
		// Ability items are tested first, so an item flagged as both ability and skill shows the
		// ability text.
		if (mstItem.IsAbilityItem)
		{
			return ItemDecorator.AbilityText(mstItem);
		}
		if (mstItem.IsSkillItem)
		{
			return Localization.Format("Common.Avatar.Skill.Name", new object[] { ItemDecorator.SkillText(mstItem) });
		}
		return string.Empty;
	}

	public static string AbilityText(ItemModel item)
	{
		if (item == null)
		{
			return string.Empty;
		}
		return ItemDecorator.AbilityText(item.Mst);
	}

	/// <summary>
	/// Checks run in order and the first matching predicate wins; an item that matches none returns
	/// empty.
	/// </summary>
	public static string AbilityText(Model.MstItem mstItem)
	{
		if (mstItem == null)
		{
			return string.Empty;
		}
		if (mstItem.IsVitality())
		{
			return Localization.Get("Common.Avatar.Ability.Vitality");
		}
		if (mstItem.IsIntelligence())
		{
			return Localization.Get("Common.Avatar.Ability.Intelligence");
		}
		if (mstItem.IsCharm())
		{
			return Localization.Get("Common.Avatar.Ability.Charm");
		}
		if (!mstItem.IsPersonality())
		{
			return string.Empty;
		}
		return Localization.Get("Common.Avatar.Ability.Personality");
	}

	public static string SkillText(ItemModel item)
	{
		if (item == null)
		{
			return string.Empty;
		}
		return ItemDecorator.SkillText(item.Mst);
	}

	/// <summary>
	/// Same first-match order over the nine skills, returning empty when no skill predicate holds.
	/// </summary>
	public static string SkillText(Model.MstItem mstItem)
	{
		if (mstItem == null)
		{
			return string.Empty;
		}
		if (mstItem.IsFarming())
		{
			return Localization.Get("Common.Avatar.Skill.Farming");
		}
		if (mstItem.IsFishing())
		{
			return Localization.Get("Common.Avatar.Skill.Fishing");
		}
		if (mstItem.IsHunting())
		{
			return Localization.Get("Common.Avatar.Skill.Hunting");
		}
		if (mstItem.IsMining())
		{
			return Localization.Get("Common.Avatar.Skill.Mining");
		}
		if (mstItem.IsSmithing())
		{
			return Localization.Get("Common.Avatar.Skill.Smithing");
		}
		if (mstItem.IsCooking())
		{
			return Localization.Get("Common.Avatar.Skill.Cooking");
		}
		if (mstItem.IsTailoring())
		{
			return Localization.Get("Common.Avatar.Skill.Tailoring");
		}
		if (mstItem.IsTalking())
		{
			return Localization.Get("Common.Avatar.Skill.Talking");
		}
		if (!mstItem.IsVoyaging())
		{
			return string.Empty;
		}
		return Localization.Get("Common.Avatar.Skill.Voyaging");
	}
}

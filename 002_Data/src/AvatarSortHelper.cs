/*
 * Orders avatar lists by one skill level, ability score or costume rarity. Each sorter sorts the
 * caller's list in place with a subtracting comparison, reverses it for descending order, and
 * returns a new list copied from the result, so the argument and the returned list end up in the
 * same order. The two dispatchers map a type value to its sorter and throw for any type they do
 * not handle.
 */
using System;
using System.Collections.Generic;
public static class AvatarSortHelper
{
  
    /// <summary>
    /// Nine skill types are routed here; any other value throws.
    /// </summary>
    public static List<AvatarModel> SkillSort(List<AvatarModel> avatarList, Skill.Type type, bool isAscend)
    {
        // Each case forwards isAscend unchanged, so the chosen sorter also reorders avatarList in
        // place.
        switch (type)
        {
            case Skill.Type.Farming:
                return SortFarming(avatarList, isAscend);
            case Skill.Type.Fishing:
                return SortFishing(avatarList, isAscend);
            case Skill.Type.Hunting:
                return SortHunting(avatarList, isAscend);
            case Skill.Type.Mining:
                return SortMining(avatarList, isAscend);
            case Skill.Type.Smithing:
                return SortSmithing(avatarList, isAscend);
            case Skill.Type.Cooking:
                return SortCooking(avatarList, isAscend);
            case Skill.Type.Tailoring:
                return SortTailoring(avatarList, isAscend);
            case Skill.Type.Talking:
                return SortTalking(avatarList, isAscend);
            case Skill.Type.Voyaging:
                return SortVoyaging(avatarList, isAscend);
            default:
                throw new ArgumentOutOfRangeException("SkillSortに実装されていない項目です");
        }
    }

    /// <summary>
    /// Five ability types are routed here; SortDressCode is not reachable through either
    /// dispatcher.
    /// </summary>
    public static List<AvatarModel> AbilitySort(List<AvatarModel> avatarList, AvatarModel.Ability.Type type, bool isAscend)
    {
        switch (type)
        {
            case AvatarModel.Ability.Type.Vitality:
                return SortVitality(avatarList, isAscend);
            case AvatarModel.Ability.Type.Intelligence:
                return SortIntelligence(avatarList, isAscend);
            case AvatarModel.Ability.Type.Charm:
                return SortCharm(avatarList, isAscend);
            case AvatarModel.Ability.Type.Personality:
                return SortPersonality(avatarList, isAscend);
            case AvatarModel.Ability.Type.Favorite:
                return SortFavorite(avatarList, isAscend);
            default:
                throw new ArgumentOutOfRangeException("AbilitySortに実装されていない項目です");
        }
    }

    public static List<AvatarModel> SortFarming(List<AvatarModel> avatarList, bool isAscend = true)
    {
        // The comparison is negative when a's level is lower, giving ascending order: levels 3, 1,
        // 2 become 1, 2, 3.
        avatarList.Sort((a, b) => (a.skill.FarmingLevel - b.skill.FarmingLevel));
        // Descending order is the ascending result reversed: 1, 2, 3 becomes 3, 2, 1. List.Sort is
        // not stable, so avatars with equal levels come out in no guaranteed order either way.
        if (!isAscend) avatarList.Reverse();
        // The copy detaches the result from later changes to the argument, but the argument itself
        // has already been reordered.
        return new List<AvatarModel>(avatarList);
    }

    public static List<AvatarModel> SortFishing(List<AvatarModel> avatarList, bool isAscend = true)
    {
        avatarList.Sort((a, b) => (a.skill.FishingLevel - b.skill.FishingLevel));
        if (!isAscend) avatarList.Reverse();
        return new List<AvatarModel>(avatarList);
    }

    public static List<AvatarModel> SortHunting(List<AvatarModel> avatarList, bool isAscend = true)
    {
        avatarList.Sort((a, b) => (a.skill.HuntingLevel - b.skill.HuntingLevel));
        if (!isAscend) avatarList.Reverse();
        return new List<AvatarModel>(avatarList);
    }

    public static List<AvatarModel> SortMining(List<AvatarModel> avatarList, bool isAscend = true)
    {
        avatarList.Sort((a, b) => (a.skill.MiningLevel - b.skill.MiningLevel));
        if (!isAscend) avatarList.Reverse();
        return new List<AvatarModel>(avatarList);
    }

    public static List<AvatarModel> SortSmithing(List<AvatarModel> avatarList, bool isAscend = true)
    {
        avatarList.Sort((a, b) => (a.skill.SmithingLevel - b.skill.SmithingLevel));
        if (!isAscend) avatarList.Reverse();
        return new List<AvatarModel>(avatarList);
    }

    public static List<AvatarModel> SortCooking(List<AvatarModel> avatarList, bool isAscend = true)
    {
        avatarList.Sort((a, b) => (a.skill.CookingLevel - b.skill.CookingLevel));
        if (!isAscend) avatarList.Reverse();
        return new List<AvatarModel>(avatarList);
    }

    public static List<AvatarModel> SortTailoring(List<AvatarModel> avatarList, bool isAscend = true)
    {
        avatarList.Sort((a, b) => (a.skill.TailoringLevel - b.skill.TailoringLevel));
        if (!isAscend) avatarList.Reverse();
        return new List<AvatarModel>(avatarList);
    }

    public static List<AvatarModel> SortTalking(List<AvatarModel> avatarList, bool isAscend = true)
    {
        avatarList.Sort((a, b) => (a.skill.TalkingLevel - b.skill.TalkingLevel));
        if (!isAscend) avatarList.Reverse();
        return new List<AvatarModel>(avatarList);
    }

    public static List<AvatarModel> SortVoyaging(List<AvatarModel> avatarList, bool isAscend = true)
    {
        avatarList.Sort((a, b) => (a.skill.VoyagingLevel - b.skill.VoyagingLevel));
        if (!isAscend) avatarList.Reverse();
        return new List<AvatarModel>(avatarList);
    }

    public static List<AvatarModel> SortPersonality(List<AvatarModel> avatarList, bool isAscend = true)
    {
        // Ability sorters compare the raw ability fields rather than skill levels, with the same
        // in-place sort, reverse and copy steps.
        avatarList.Sort((a, b) => (a.ability.personality - b.ability.personality));
        if (!isAscend) avatarList.Reverse();
        return new List<AvatarModel>(avatarList);
    }

    public static List<AvatarModel> SortIntelligence(List<AvatarModel> avatarList, bool isAscend = true)
    {
        avatarList.Sort((a, b) => (a.ability.intelligence - b.ability.intelligence));
        if (!isAscend) avatarList.Reverse();
        return new List<AvatarModel>(avatarList);
    }

    public static List<AvatarModel> SortVitality(List<AvatarModel> avatarList, bool isAscend = true)
    {
        avatarList.Sort((a, b) => (a.ability.vitality - b.ability.vitality));
        if (!isAscend) avatarList.Reverse();
        return new List<AvatarModel>(avatarList);
    }

    public static List<AvatarModel> SortCharm(List<AvatarModel> avatarList, bool isAscend = true)
    {
        avatarList.Sort((a, b) => (a.ability.charm - b.ability.charm));
        if (!isAscend) avatarList.Reverse();
        return new List<AvatarModel>(avatarList);
    }

    public static List<AvatarModel> SortFavorite(List<AvatarModel> avatarList, bool isAscend = true)
    {
        // Favorite is compared as a number, so larger favorite values sort later in ascending
        // order.
        avatarList.Sort((a, b) => (a.ability.favorite - b.ability.favorite));
        if (!isAscend) avatarList.Reverse();
        return new List<AvatarModel>(avatarList);
    }

    public static List<AvatarModel> SortDressCode(List<AvatarModel> avatarList, bool isAscend = true)
    {
        // Rarity is read through costume and its Mst entry, so every avatar in the list needs both
        // set or the comparison throws.
        avatarList.Sort((a, b) => (a.costume.Mst.Rarity - b.costume.Mst.Rarity));
        if (!isAscend) avatarList.Reverse();
        return new List<AvatarModel>(avatarList);
    }

}

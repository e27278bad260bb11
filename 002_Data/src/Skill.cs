/*
 * Holds an avatar's points in nine skills and gets each skill's level from master skill-point
 * data, unless a level has been set directly through its property. Levels feed a growth modifier,
 * a per-facility skill value and level-up detection when points are added. Switches over Type map
 * each member to its point field or level property, and None or any other value falls to a default
 * that reads 0 or changes nothing.
 */
using System;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using Data;

public class Skill
{
    // Level 4のものはいない
    public const int levelMax = 3;

    // Constatns
    public enum Type
    {
        None = 0,
        Farming = 1, // 農術
        Fishing = 2, // 漁術
        Hunting = 3, // 猟術
        Mining = 4, // 鉱術
        Smithing = 5, // 工術
        Cooking = 6, // 料理
        Tailoring = 7, // 裁縫
        Talking = 8, // 交渉
        Voyaging = 9, // 冒険
        /// <summary>
        /// TypeCount is 10 because it follows Voyaging = 9. BeginType and LastType repeat 1 and 9
        /// to mark the first and last real skill.
        /// </summary>
        TypeCount,

        BeginType = 1,
        LastType = 9, // Voyaging
    }

    // スキルポイント
    public int farmingPoint;
    public int fishingPoint;
    public int huntingPoint;
    public int miningPoint;
    public int smithingPoint;
    public int cookingPoint;
    public int tailoringPoint;
    public int talkingPoint;
    public int voyagingPoint;

    /// <summary>
    /// Override levels. While one is null, the level is worked out from points on every read; once
    /// it is set, later point changes no longer affect that level.
    /// </summary>
    private int? _farmingLevel = null;
    private int? _fishingLevel = null;
    private int? _huntingLevel = null;
    private int? _miningLevel = null;
    private int? _smithingLevel = null;
    private int? _cookingLevel = null;
    private int? _tailoringLevel = null;
    private int? _talkingLevel = null;
    private int? _voyagingLevel = null;

    public Skill() { }

    /// <summary>
    /// Each level property returns its override if one is set, or otherwise asks MstSkillPoint what
    /// level the points reach.
    /// </summary>
    public int FarmingLevel { get { return _farmingLevel ?? Model.MstSkillPoint.LevelForPoint(Type.Farming, farmingPoint); } set { _farmingLevel = value; } }   // 農術
    public int FishingLevel { get { return _fishingLevel ?? Model.MstSkillPoint.LevelForPoint(Type.Fishing, fishingPoint); } set { _fishingLevel = value; } }   // 漁術
    public int HuntingLevel { get { return _huntingLevel ?? Model.MstSkillPoint.LevelForPoint(Type.Hunting, huntingPoint); } set { _huntingLevel = value; } }   // 猟術
    public int MiningLevel { get { return _miningLevel ?? Model.MstSkillPoint.LevelForPoint(Type.Mining, miningPoint); } set { _miningLevel = value; } }    // 鉱術
    public int SmithingLevel { get { return _smithingLevel ?? Model.MstSkillPoint.LevelForPoint(Type.Smithing, smithingPoint); } set { _smithingLevel = value; } }   // 工術
    public int CookingLevel { get { return _cookingLevel ?? Model.MstSkillPoint.LevelForPoint(Type.Cooking, cookingPoint); } set { _cookingLevel = value; } }    // 料理
    public int TailoringLevel { get { return _tailoringLevel ?? Model.MstSkillPoint.LevelForPoint(Type.Tailoring, tailoringPoint); } set { _tailoringLevel = value; } }   // 裁縫
    public int TalkingLevel { get { return _talkingLevel ?? Model.MstSkillPoint.LevelForPoint(Type.Talking, talkingPoint); } set { _talkingLevel = value; } }    // 交渉
    public int VoyagingLevel { get { return _voyagingLevel ?? Model.MstSkillPoint.LevelForPoint(Type.Voyaging, voyagingPoint); } set { _voyagingLevel = value; } } // 冒険

    public float CalculateModifier()
    {
        // Each level adds 4.5%: levels that sum to 10 give 1 + 10 × 0.045 = 1.45, and all levels
        // at 0 give 1.
        return 1f + ( (float)(CookingLevel + FarmingLevel + FishingLevel + HuntingLevel + MiningLevel + SmithingLevel + TailoringLevel + TalkingLevel + VoyagingLevel) * 0.045f );
    }

    // 施設によってスキルのレベル参照先を変える
    public int SkillFor(Model.MstFacility mstFacility)
    {
        // If the facility's skill type matches no case, for example None, the result is 0.
        int level = 0;
        switch (mstFacility.ManneriCheckSkillType)
        {
            case Skill.Type.Farming:
                level = FarmingLevel;
                break;
            case Skill.Type.Fishing:
                level = FishingLevel;
                break;
            case Skill.Type.Hunting:
                level = HuntingLevel;
                break;
            case Skill.Type.Mining:
                level = MiningLevel;
                break;
            case Skill.Type.Smithing:
                level = SmithingLevel;
                break;
            case Skill.Type.Cooking:
                level = CookingLevel;
                break;
            case Skill.Type.Tailoring:
                level = TailoringLevel;
                break;
            case Skill.Type.Talking:
                level = TalkingLevel;
                break;
            case Skill.Type.Voyaging:
                level = VoyagingLevel;
                break;
            default:
                break;
        }

        // Example: a mining facility with MiningLevel 3 returns 30.
        return level * 10;
    }

    public int GetSkillLevelInType(Type type)
    {
        int result = 0;
        switch(type)
        {
        case Type.Farming:  result = FarmingLevel; break;
        case Type.Cooking:  result = CookingLevel; break;
        case Type.Fishing:  result = FishingLevel; break;
        case Type.Hunting:  result = HuntingLevel; break;
        case Type.Mining:   result = MiningLevel; break;
        case Type.Smithing: result = SmithingLevel; break;
        case Type.Tailoring:result = TailoringLevel; break;
        case Type.Talking:  result = TalkingLevel; break;
        case Type.Voyaging: result = VoyagingLevel; break;
        default:break;
        };

        return result;
    }

    /// <summary>
    /// Reads raw points through the same mapping, with no master lookup.
    /// </summary>
    public int GetSkillPointInType(Type type)
    {
        int result = 0;
        switch(type)
        {
        case Type.Farming:  result = farmingPoint; break;
        case Type.Cooking:  result = cookingPoint; break;
        case Type.Fishing:  result = fishingPoint; break;
        case Type.Hunting:  result = huntingPoint; break;
        case Type.Mining:   result = miningPoint; break;
        case Type.Smithing: result = smithingPoint; break;
        case Type.Tailoring:result = tailoringPoint; break;
        case Type.Talking:  result = talkingPoint; break;
        case Type.Voyaging: result = voyagingPoint; break;
        default:break;
        };

        return result;
    }

    /// <summary>
    /// 指定のタイプのスキルのポイントを上げていく。
    /// ポイントが上がってレベルが変化したらtrueを返す
    /// </summary>
    /// <returns><c>true</c>, if point addition was skilled, <c>false</c> otherwise.</returns>
    /// <param name="type">Type.</param>
    public bool SkillPointAddition(Type type, int gainedPoint)
    {
        // The level is read before and after the addition, so the result is true only when the
        // gain crosses a level boundary. It stays false for a skill whose level is overridden.
        var beforeLevel = GetSkillLevelInType(type);
        switch(type)
        {
        case Type.Farming:  farmingPoint += gainedPoint; break;
        case Type.Fishing:  fishingPoint += gainedPoint; break;
        case Type.Hunting:  huntingPoint += gainedPoint; break;
        case Type.Mining:   miningPoint += gainedPoint; break;
        case Type.Smithing: smithingPoint += gainedPoint; break;
        case Type.Cooking:  cookingPoint += gainedPoint; break;
        case Type.Tailoring:tailoringPoint += gainedPoint; break;
        case Type.Talking:  talkingPoint += gainedPoint; break;
        case Type.Voyaging: voyagingPoint += gainedPoint; break;
        // None or any other type changes no points and returns false.
        default:break;
        };

        var afterLevel = GetSkillLevelInType(type);

        return (afterLevel > beforeLevel);
    }

    public static int GainedSkillPoint(int exp, int intelligence)
    {
        // Integer math that multiplies first: exp 10 and intelligence 5 give 10 × 30 / 25 = 12,
        // and intelligence 0 leaves exp unchanged.
        return exp * (25 + intelligence) / 25;
    }

    /// <summary>
    /// Copies only the points; any override levels on this object stay in place.
    /// </summary>
    public void Overwrite(Skill other)
    { 
        cookingPoint = other.cookingPoint;
        farmingPoint = other.farmingPoint;
        fishingPoint = other.fishingPoint;
        huntingPoint = other.huntingPoint;
        miningPoint = other.miningPoint;
        smithingPoint = other.smithingPoint;
        tailoringPoint = other.tailoringPoint;
        talkingPoint = other.talkingPoint;
        voyagingPoint = other.voyagingPoint;
    }

    /// <summary>
    /// Zeroes points but not override levels, so an overridden level still wins after Clear.
    /// </summary>
    public void Clear()
    { 
        cookingPoint = 0;
        farmingPoint = 0;
        fishingPoint = 0;
        huntingPoint = 0;
        miningPoint = 0;
        smithingPoint = 0;
        tailoringPoint = 0;
        talkingPoint = 0;
        voyagingPoint = 0;
    }
}

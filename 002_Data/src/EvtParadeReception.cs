/*
 * Holds parade event data and scores how well an avatar fits a reception. EvtParade exposes the
 * current event through Game.Evt.parade and two windows: active until endAt and visible until
 * displayUntil. EvtParadeReception groups its requirements by factor into ranges and rates the
 * avatar against each range. It averages the ability scores into a base out of 100, adds fixed
 * penalties for age, gender, marriage and skills, then maps the result to a grade and a score.
 * RequirementRange classifies a value against an inclusive lower bound and an exclusive upper
 * bound.
 */
using System;
using UnityEngine;
using Model;
using System.Linq;
using System.Collections.Generic;

public class EvtParade
{
    public int id;
    public GameTime startAt;
    public GameTime endAt;
    public GameTime displayUntil;
    public string bannerPath;
    public string webUrl;
    public int minimumAverageRankingCount;
    public List<EvtParadeReward> rewards;
    public List<EvtParadeReception> receptions;
    public Setting setting;
    public List<EvtKingTrend> kingTrends = new List<EvtKingTrend>();

    /// <summary>
    /// Reads the shared Game.Evt.parade slot, so it is false whenever no parade is loaded there.
    /// </summary>
    public static bool Exist
    {
        get { return Current != null; }
    }

    public static EvtParade Current
    {
        get { return Game.Evt.parade; }
    }

    public bool IsActive
    {
        get
        {
            var now = GameTime.Now;
            return startAt <= now && now <= endAt;
        }
    }

    /// <summary>
    /// Uses displayUntil instead of endAt, so the event can stay visible after it has stopped being
    /// active.
    /// </summary>
    public bool IsVisible
    {
        get
        {
            var now = GameTime.Now;
            return startAt <= now && now <= displayUntil;
        }
    }

    /// <summary>
    /// Returns null when no reception has that id.
    /// </summary>
    public EvtParadeReception FindReceptionById(int receptionId)
    {
        return receptions.Find(r => r.id == receptionId);
    }

    public class Setting
    {
        /// <summary>
        /// Keeps int.MaxValue unless loaded data sets a value.
        /// </summary>
        public int pollingInterval = int.MaxValue;
        public List<DemandChangeableLevel> demandChangeableLevels;
        public int participationObAssignCrystal;
        public int participationRemoveMoney;
        public int participationRemoveCrystal;
        public int paradeRemoveFriendMoney;
        public int reduceManneriMoney;
        public int reduceManneriCrystal;
        public Dictionary<int, int> angryUntilByLevel;
        public List<ActivateCost> activateCost;
    }

    public struct ActivateCost
    {
        public int second;
        public int money;
        public int crystal;
    }

    public struct DemandChangeableLevel
    {
        public ParadeNobleType nobleType;
        public int changeableLevel;
        public int changeableRank;
    }
}

public class EvtParadeReception
{
    public int id;
    public ParadeNobleType nobleType;
    public MstRank.Categories rankCategory;
    public ReceptionType receptionType;
    public string name;
    public string description;
    public List<Requirement> requirements;

    /// <summary>
    /// Rebuilt on every call. Requirements with the same factor share one range; the
    /// GraterThanEqual one becomes the lower bound and the LessThan one the upper bound. For
    /// example, Charm &gt;= 50 and Charm &lt; 80 give one range, [50, 80). If two requirements have
    /// the same factor and operator, the later one replaces the earlier.
    /// </summary>
    public List<RequirementRange> RequirementRanges
    {
        get
        {
            var groupedByFactor = new Dictionary<Requirement.Factor, RequirementRange>();
            foreach (var requirement in requirements)
            {
                RequirementRange range = null;
                if (groupedByFactor.ContainsKey(requirement.factor))
                {
                    range = groupedByFactor[requirement.factor];
                }
                else
                {
                    range = new RequirementRange();
                    groupedByFactor.Add(requirement.factor, range);
                }
                switch (requirement.relationalOperator)
                {
                case Requirement.RelationalOperators.GraterThanEqual:
                    range.grater = requirement;
                    break;
                case Requirement.RelationalOperators.LessThan:
                    range.less = requirement;
                    break;
                }
            }
            return new List<RequirementRange>(groupedByFactor.Values);
        }
    }

    public enum ReceptionType : int { Hospitality, Persuade, Negotiation, Enticement, Inveigle };

    /// <summary>
    /// Ability ranges give percentage scores, which are averaged and floored to form the base. The
    /// base stays 100 when there are no ability ranges. Every other factor adds a zero or negative
    /// demerit. Example: ability scores 100 and 75 give floor(87.5) = 87; an age demerit of -20
    /// brings it to 67. The result is clamped so it never drops below 0.
    /// </summary>
    public float AptitudeValue(AvatarModel avatar)
    {
        // NOTE : 適正値 100% の時
        var aptitudeValue = 100f;

        var abilityValues = new List<float>();
        var demeritValues = new List<float>();
        foreach (var range in RequirementRanges)
        {
            var representative = range.Representative;
            if (representative.IsAbility)
            {
                abilityValues.Add(AbilityAptitudeValue(range, avatar));
            }
            else if (representative.IsAge)
            {
                demeritValues.Add(AgeDemeritValue(range, avatar));
            }
            else if (representative.IsGender)
            {
                demeritValues.Add(GenderDemeritValue(representative, avatar));
            }
            else if (representative.IsMarry)
            {
                demeritValues.Add(MarryDemeritValue(representative, avatar));
            }
            else if (representative.IsSkill)
            {
                demeritValues.Add(SkillDemeritValue(range, avatar));
            }
        }

        if (abilityValues.Count > 0)
        {
            // NOTE : ability 系の数値は全て score とし、平均値を基準に適性値を算出する。
            aptitudeValue = Mathf.Floor(abilityValues.Sum() / abilityValues.Count);
        }

        // NOTE : fixed 系の数値は基準をオーバーした分だけ適性値から減算する
        return Mathf.Max(aptitudeValue + demeritValues.Sum(), 0);
    }

    /// <summary>
    /// Returns 100 inside the range. Below the lower bound the score is the stat as a percentage of
    /// the bound: charm 30 against &gt;= 40 gives 75. At or above the upper bound it is (less - 1)
    /// over the stat: less 50 with stat 60 gives floor(49/60*100) = 81. An unknown factor is logged
    /// and scored as stat 0.
    /// </summary>
    private float AbilityAptitudeValue(RequirementRange range, AvatarModel avatar)
    {
        var aptitudeValue = 0;
        var value = 100f;
        switch (range.Representative.factor)
        {
        case Requirement.Factor.Charm:
            aptitudeValue = avatar.ability.charm;
            break;
        case Requirement.Factor.Intelligence:
            aptitudeValue = avatar.ability.intelligence;
            break;
        case Requirement.Factor.Personality:
            aptitudeValue = avatar.ability.personality;
            break;
        case Requirement.Factor.Vitality:
            aptitudeValue = avatar.ability.vitality;
            break;
        default:
            Debug.LogError("factor error");
            break;
        }
        switch (range.RespectToValue(aptitudeValue))
        {
        case RequirementRange.State.Shortage:
            value = Mathf.Floor(((float)aptitudeValue / (float)range.grater.value) * 100);
            break;
        case RequirementRange.State.Excess:
            // NOTE : テーブル上は less.value と等しい要件も存在するが、条件設定の性質上、総当たりは不可能なケースが起こり得るため、前提処理側で担保できない場合のセーフティネット
            value = Mathf.Floor(((range.less.value - 1f) / aptitudeValue) * 100);
            break;
        case RequirementRange.State.Good:
            break;
        }
        return value;
    }

    /// <summary>
    /// Costs 20 points per level outside the range. Level 1 against &gt;= 3 gives -40. Against &lt;
    /// 5, level 5 gives -20 and level 6 gives -40, because the highest allowed level is less - 1.
    /// </summary>
    private float SkillDemeritValue(RequirementRange range, AvatarModel avatar)
    {
        var aptitudeValue = 0;
        float demeritValue = 0;
        switch (range.Representative.factor)
        {
        case Requirement.Factor.Cooking:
            aptitudeValue = avatar.skill.CookingLevel;
            break;
        case Requirement.Factor.Farming:
            aptitudeValue = avatar.skill.FarmingLevel;
            break;
        case Requirement.Factor.Fishing:
            aptitudeValue = avatar.skill.FishingLevel;
            break;
        case Requirement.Factor.Hunting:
            aptitudeValue = avatar.skill.HuntingLevel;
            break;
        case Requirement.Factor.Mining:
            aptitudeValue = avatar.skill.MiningLevel;
            break;
        case Requirement.Factor.Smithing:
            aptitudeValue = avatar.skill.SmithingLevel;
            break;
        case Requirement.Factor.Tailoring:
            aptitudeValue = avatar.skill.TailoringLevel;
            break;
        case Requirement.Factor.Talking:
            aptitudeValue = avatar.skill.TalkingLevel;
            break;
        case Requirement.Factor.Voyaging:
            aptitudeValue = avatar.skill.VoyagingLevel;
            break;
        default:
            Debug.LogError("factor error");
            break;
        }
        switch (range.RespectToValue(aptitudeValue))
        {
        case RequirementRange.State.Shortage:
            demeritValue = (range.grater.value - aptitudeValue) * -20f;
            break;
        case RequirementRange.State.Excess:
            // NOTE : テーブル上は less.value と等しい要件も存在するが、条件設定の性質上、総当たりは不可能なケースが起こり得るため、前提処理側で担保できない場合のセーフティネット
            demeritValue = (aptitudeValue - range.less.value + 1) * -20f;
            break;
        case RequirementRange.State.Good:
            break;
        }
        return demeritValue;
    }

    /// <summary>
    /// The requirement value is compared with the avatar's gender as an int; a mismatch costs a
    /// flat 80.
    /// </summary>
    private float GenderDemeritValue(Requirement requirement, AvatarModel avatar)
    {
        if (requirement.value == (int)avatar.gender)
        {
            return 0;
        }
        else
        {
            return -80f;
        }
    }

    /// <summary>
    /// A value of 0 asks for an unmarried avatar and any other value asks for a married one; a
    /// mismatch costs 80.
    /// </summary>
    private float MarryDemeritValue(Requirement requirement, AvatarModel avatar)
    {
        if (requirement.value == 0)
        {
            return avatar.IsMarried ? -80f : 0;
        }
        else
        {
            return avatar.IsMarried ? 0 : -80f;
        }
    }

    /// <summary>
    /// Same 20-per-year steps as the skill demerit, using the avatar's age.
    /// </summary>
    private float AgeDemeritValue(RequirementRange range, AvatarModel avatar)
    {
        float demeritValue = 0;
        switch (range.RespectToValue(avatar.Age))
        {
        case RequirementRange.State.Shortage:
            demeritValue = (range.grater.value - avatar.Age) * -20f;
            break;
        case RequirementRange.State.Excess:
            // NOTE : テーブル上は less.value と等しい要件も存在するが、条件設定の性質上、総当たりは不可能なケースが起こり得るため、前提処理側で担保できない場合のセーフティネット
            demeritValue = (avatar.Age - range.less.value + 1) * -20f;
            break;
        case RequirementRange.State.Good:
            break;
        }
        return demeritValue;
    }

    public AptitudeGrade GetAptitudeGrade(AvatarModel avatar)
    {
        return GetAptitudeGrade(AptitudeValue(avatar));
    }

    /// <summary>
    /// Converts the grade into points that callers add up and pass to GetRecomendAptitudeGrade. One
    /// Best reception alone reaches that method's Best threshold of 11.
    /// </summary>
    public float AptitudeScore(AvatarModel avatar)
    {
        var grade = GetAptitudeGrade(avatar);
        if (grade == AptitudeGrade.Best)
        {
            return 11; // NOTE : 絶対満点。他の点数とかぶらないように
        }
        else if (grade == AptitudeGrade.Better)
        {
            return 2;
        }
        else if (grade == AptitudeGrade.Good)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Thresholds: 100 and above is Best, 80 and above is Better, above 0 is Good. Exactly 0 is
    /// Bad, which is also the floor that AptitudeValue clamps to.
    /// </summary>
    public static AptitudeGrade GetAptitudeGrade(float value)
    {
        if (100 <= value)
        {
            return AptitudeGrade.Best;
        }
        else if (80 <= value)
        {
            return AptitudeGrade.Better;
        }
        else if (0 < value)
        {
            return AptitudeGrade.Good;
        }
        else
        {
            return AptitudeGrade.Bad;
        }
    }

    public enum AptitudeGrade { Best, Better, Good, Bad }

    /// <summary>
    /// Grades a summed AptitudeScore total. Three Better receptions give 6, which is Better. A
    /// single Good gives 1, which is Good.
    /// </summary>
    public static AptitudeGrade GetRecomendAptitudeGrade(float totalScore)
    {
        if (11 <= totalScore)
        {
            return AptitudeGrade.Best;
        }
        else if (6 <= totalScore)
        {
            return AptitudeGrade.Better;
        }
        else if (1 <= totalScore)
        {
            return AptitudeGrade.Good;
        }
        else
        {
            return AptitudeGrade.Bad;
        }
    }

    /// <summary>
    /// A single bound on one avatar attribute; value is the bound, or the expected code for gender
    /// and marriage.
    /// </summary>
    public class Requirement
    {
        public Factor factor;
        public RelationalOperators relationalOperator;
        public int value;

        public bool IsSkill
        {
            get
            {
                switch (factor)
                {
                case Factor.Farming:
                case Factor.Smithing:
                case Factor.Fishing:
                case Factor.Cooking:
                case Factor.Hunting:
                case Factor.Tailoring:
                case Factor.Mining:
                case Factor.Talking:
                case Factor.Voyaging:
                    return true;
                }
                return false;
            }
        }

        public bool IsAbility
        {
            get
            {
                switch (factor)
                {
                case Factor.Vitality:
                case Factor.Charm:
                case Factor.Intelligence:
                case Factor.Personality:
                    return true;
                }
                return false;
            }
        }

        public bool IsGender
        {
            get
            {
                return factor == Factor.Gender;
            }
        }

        public bool IsMarry
        {
            get
            {
                return factor == Factor.Marry;
            }
        }

        public bool IsAge
        {
            get
            {
                return factor == Factor.Age;
            }
        }

        /// <summary>
        /// True for any nonzero value.
        /// </summary>
        public bool IsTrueValue
        {
            get
            {
                return value != 0;
            }
        }

        public enum Factor : int
        {
            Age,
            Gender,
            Vitality,
            Charm,
            Intelligence,
            Personality,
            Farming,
            Smithing,
            Fishing,
            Cooking,
            Hunting,
            Tailoring,
            Mining,
            Marry,
            Talking,
            Voyaging,
        }

        /// <summary>
        /// GraterThanEqual is an inclusive lower bound and LessThan is an exclusive upper bound.
        /// </summary>
        public enum RelationalOperators : int
        {
            GraterThanEqual = 0,
            LessThan,
        }
    }

    /// <summary>
    /// At least one of the two bounds is expected to be set.
    /// </summary>
    public class RequirementRange
    {
        public Requirement grater;
        public Requirement less;

        /// <summary>
        /// Prefers the lower bound. Both bounds share the same factor, so either one identifies the
        /// range.
        /// </summary>
        public Requirement Representative
        {
            get
            {
                return grater ?? less;
            }
        }

        private bool IsRange
        {
            get
            {
                return grater != null && less != null;
            }
        }

        private bool IsGrater
        {
            get
            {
                return grater != null && less == null;
            }
        }

        private bool IsLess
        {
            get
            {
                return grater == null && less != null;
            }
        }

        /// <summary>
        /// For the range [40, 60): 39 is Shortage, 40 and 59 are Good, and 60 is Excess. A range
        /// with only one bound checks just that side.
        /// </summary>
        public State RespectToValue (float value)
        {
            var state = State.Good;
            if (IsRange)
            {
                if (value < grater.value)
                {
                    state = State.Shortage;
                }
                else if (value >= less.value)
                {
                    state = State.Excess;
                }
            }
            else if (IsGrater)
            {
                if (value < grater.value)
                {
                    state = State.Shortage;
                }
            }
            else
            {
                if (value >= less.value)
                {
                    state = State.Excess;
                }
            }
            return state;
        }

        public enum State : int
        {
            Shortage,
            Good,
            Excess,
        }
    }
}

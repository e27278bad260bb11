/*
 * Wraps a university master row and its entry requirements. The constructor converts each raw
 * requirement into an MstUniversityRequirement. IsRequirementsMet then asks each requirement in
 * turn, and each one picks the avatar ability named by its category and compares it in Evaluate.
 * Other members expose entry costs, uniform item lookups and ability gains with a maximum widened
 * by MaxAdditionalAbilityApply, and the static helpers search Game.Mst.Universities.
 */
using Data;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Model
{
    // 「大学」モデル: 大学にある程度の抽象化を行っているクラス。
    //   * 大学の属性パラメータ範囲指定・取得
    //   * 必要条件データ
    //   * 大学名・大学説明
    public class MstUniversity : IIdentifiedModel
    {
        /// <summary>
        /// Spread added to an ability gain to get its maximum: a gain of 5 becomes 8 and a gain of
        /// -5 becomes -8.
        /// </summary>
        private const int MaxAdditionalAbilityApply = 3;
        Data.MstUniversity data;

        public enum Categories
        {
            Unknown,
            Normal,
            Upper,
            Rich,
            Viscount,
            Basara,
            Cospa,
            Art,
            Strong,
            Serious,
            Pheromone,
            Romantic,
            Enlightenment,
            UnderGround,
        }

        public MstUniversity(Data.MstUniversity data)
        {
            this.data = data;
            // Requirements keep the raw order; the field itself is declared at the end of the
            // class.
            Requirements = data.requirements.Select(d => new MstUniversityRequirement(d)).ToList();
        }

        public int Id
        {
            get { return data.id; }
        }

        public Categories Category
        {
            get { return data.category; }
        }

        public bool Enabled
        {
            get { return data.enabled; }
        }

        public string Name
        {
            get { return data.name; }
        }

        public string FullName
        {
            // Localization.Format inserts Name into the MstUniversity.FullName template.
            get { return Localization.Format("MstUniversity.FullName", Name); }
        }

        public string Description
        {
            get { return data.description; }
        }
        
        public int EntryMoney
        {
            get { return data.entryMoney; }
        }
        
        public int EntryCrystal
        {
            get { return data.entryCrystal; }
        }

        // 入学可能な学年下限
        public int RequiredLevel
        {
            get { return data.requiredLevel; }
        }

        public int RequiredRankLevel
        {
            get { return data.requiredRankLevel; }
        }

        // 合格率
        public int PassRate
        {
            get { return data.passRate; }
        }

        // 服装パターンID: 男性用制服のパターンID
        public int TopMaleCostumePatternId
        {
            get { return data.topMaleCostumePatternId; }
        }

        // 服装パターンID: 女性用制服のパターンID
        public int TopFemaleCostumePatternId
        {
            get { return data.topFemaleCostumePatternId; }
        }

        // 服装インスタンス: 男性用制服のインスタンス
        public MstItem TopMaleCostumePattern
        {
            // Looks the item up in the global item table on every read, for the male and female
            // uniform alike.
            get { return Game.Mst.Items.FindById(TopMaleCostumePatternId); }
        }

        // 服装インスタンス: 女性用制服のインスタンス
        public MstItem TopFemaleCostumePattern
        {
            get { return Game.Mst.Items.FindById(TopFemaleCostumePatternId); }
        }

        // 能力下限値: 通験時に全パラメータについて適用される能力値の最小値
        public int AbilityLowerLimit
        {
            get { return data.abilityLowerLimit; }
        }

        // 能力上限値: 通験時に全パラメータについて適用される能力値の最大値
        public int AbilityUpperLimit
        {
            get { return data.abilityUpperLimit; }
        }

        // 通験時の能力上昇値: 体力値
        public int AppliedVitality
        {
            get { return data.appliedVitality; }
        }

        public int AppliedIntelligence
        {
            get { return data.appliedIntelligence; }
        }

        public int AppliedCharm
        {
            get { return data.appliedCharm; }
        }
        // 通験時の能力上昇値: 体力値, 波動分を小さく見積もった下限値
        public int AppliedVitalityMin
        {
            get { return data.appliedVitality; }
        }

        // 通験時の能力上昇値: 知力値, 波動分を小さく見積もった下限値
        public int AppliedIntelligenceMin
        {
            get { return data.appliedIntelligence; }
        }

        // 通験時の能力上昇値: 魅力値, , 波動分を小さく見積もった下限値
        public int AppliedCharmMin
        {
            get { return data.appliedCharm; }
        }

        // 通験時の能力上昇値: 体力値, 波動分を加えた最大値
        public int AppliedVitalityMax
        {
            get { return CalcAppliedMax(data.appliedVitality); }
        }

        // 通験時の能力上昇値: 知力値, 波動分を加えた最大値
        public int AppliedIntelligenceMax
        {
            get { return CalcAppliedMax(data.appliedIntelligence); }
        }

        // 通験時の能力上昇値: 魅力値, 波動分を加えた最大値
        public int AppliedCharmMax
        {
            get { return CalcAppliedMax(data.appliedCharm); }
        }

        public MstUniversityRequirement FindRequirement(MstUniversityRequirement.Categories c)
        {
            // Returns the first requirement with that category, or null when the university has
            // none of it.
            return Requirements.Find(r => r.Category == c);
        }

        public bool IsLocked()
        {
            return !Enabled;
        }

        private int CalcAppliedMax(int value)
        {
            if (value == 0)
            {
                return -MaxAdditionalAbilityApply;
            }
            // Mathf.Sign pushes the value away from zero by MaxAdditionalAbilityApply, following
            // the gain's sign: 4 gives 7 and -2 gives -5.
            return (int)(value + Mathf.Sign(value) * MaxAdditionalAbilityApply);
        }

        public bool IsRequirementsMet(AvatarModel avatar)
        {
            // Every requirement must pass; the loop stops at the first failure, and a university
            // with no requirements always passes.
            foreach (MstUniversityRequirement r in Requirements)
            {
                if (!r.IsRequirementMet(avatar))
                {
                    return false;
                }
            }

            return true;
        }

        public static MstUniversity FindByID(int id)
        {
            return Game.Mst.Universities.FindById(id);
        }

        public static MstUniversity FindByCategory(Categories category)
        {
            // Returns the first university of that category in table order.
            return Game.Mst.Universities.Find(u => u.Category == category);
        }

        public static int OpenedCount()
        {
            return OpenedUniversities().Count;
        }

        public static List<MstUniversity> OpenedUniversities()
        {
            // Enabled universities only; OpenedCount counts this list, and IsLocked is its
            // complement for a single university.
            return Game.Mst.Universities.FindAll(u => u.Enabled);
        }

        /// <summary>
        /// Filled by the constructor; it is public, so callers can replace or edit it.
        /// </summary>
        public List<MstUniversityRequirement> Requirements;
    }

    public class MstUniversityRequirement
    {
        // 学校ごとるんるんレベルの属性
        public enum Categories
        {
            Vitality,
            Intelligence,
            Charm,
            Personality
        }

        // 関係演算子. Key, Intの関係演算
        public enum RelationalOperators
        {
            /// <summary>
            /// Both comparisons include equality with Value.
            /// </summary>
            GraterThanEqual,
            LessThanEqual,
        }

        Data.MstUniversityRequirement data;

        public MstUniversityRequirement(Data.MstUniversityRequirement data)
        {
            this.data = data;
        }

        public Categories Category {
            get { return data.category; }
        }

        public RelationalOperators RelationalOperator {
            get { return data.relationalOperator; }
        }

        public int Value {
            get { return data.value; }
        }

        private bool Evaluate(int v)
        {
            // Value is the threshold: with GraterThanEqual and Value 50, an ability of 50 or 60
            // passes and 49 fails; an operator outside the two defined returns false.
            switch (RelationalOperator)
            {
                case RelationalOperators.GraterThanEqual:
                    return v >= Value;
                case RelationalOperators.LessThanEqual:
                    return v <= Value;
                default:
                    return false;
            }
        }

        public bool IsRequirementMet(AvatarModel avatar)
        {
            // Reads the ability field named by Category from avatar.ability; a category outside
            // the four fails the requirement.
            switch (Category)
            {
                case Categories.Vitality:
                    return Evaluate(avatar.ability.vitality);
                case Categories.Intelligence:
                    return Evaluate(avatar.ability.intelligence);
                case Categories.Charm:
                    return Evaluate(avatar.ability.charm);
                case Categories.Personality:
                    return Evaluate(avatar.ability.personality);
                default:
                    return false;
            }
        }
    }
}

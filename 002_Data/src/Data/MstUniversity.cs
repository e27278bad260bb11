/*
 * Struct for one university entry: required level and rank level, entry money and crystal, a pass
 * rate, applied ability values with upper and lower limits, an enabled flag and an array of
 * MstUniversityRequirement conditions.
 */
namespace Data
{
    using Model;

    public struct MstUniversity
    {
        public int id;
        public Model.MstUniversity.Categories category;
        public string name;
        public string description;
        public int requiredLevel;
        public int requiredRankLevel;
        public MstUniversityRequirement[] requirements;
        public int entryMoney;
        public int entryCrystal;
        public int passRate;
        public int topMaleCostumePatternId;
        public int topFemaleCostumePatternId;
        public int appliedVitality;
        public int appliedIntelligence;
        public int appliedCharm;
        public int abilityUpperLimit;
        public int abilityLowerLimit;
        public bool enabled;
    }
}

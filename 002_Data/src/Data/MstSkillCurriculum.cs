/*
 * Row keyed by skill type and level that lists money, crystal and duration costs and the skill
 * points gained.
 */
namespace Data
{
    public struct MstSkillCurriculum
    {
        public int id;
        public Skill.Type skillType;
        public int skillLevel;
        public int requiredMoney;
        public int gainedSkillPoint;
        public int requiredDuration;
        public int requiredCrystal;
    }
}

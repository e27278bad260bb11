/*
 * Maps a skill type and level to its required point count.
 */
namespace Data
{
    public struct MstSkillPoint
    {
        public Skill.Type skillType;
        public int level;
        public int requiredPoint;
    }
}

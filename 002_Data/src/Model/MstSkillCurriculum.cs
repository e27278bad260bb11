/*
 * Wraps one skill curriculum master row, which gives the money, crystal and duration required and
 * the skill points gained for a skill type and level. The static helpers search the global
 * Game.Mst.SkillCurriculums table, either by Id or by type and level.
 */
using System;
using Data;

namespace Model
{
    public class MstSkillCurriculum: IIdentifiedModel
    {
        Data.MstSkillCurriculum data;

        public MstSkillCurriculum(Data.MstSkillCurriculum data)
        {
            this.data = data;
        }
        public int Id
        {
            get
            {
                return this.data.id;
            }
        }

        public Skill.Type SkillType
        {
            get{
                return this.data.skillType;
            }
        }

        public int SkillLevel
        {
            get{
                return this.data.skillLevel;
            }
        }

        public int RequiredMoney
        {
            get{
                return this.data.requiredMoney;
            }
        }

        public int GainedSkillPoint
        {
            get{
                return this.data.gainedSkillPoint;
            }
        }

        public int RequiredDuration
        {
            get{
                return this.data.requiredDuration;
            }
        }

        public int RequiredCrystal
        {
            get{
                return this.data.requiredCrystal;
            }
        }

        public static MstSkillCurriculum FindByID(int id)
        {
            return Game.Mst.SkillCurriculums.FindById(id);
        }

        /// <summary>
        /// Matches the level exactly rather than adding one, so callers pass the level they want
        /// the curriculum for.
        /// </summary>
        public static MstSkillCurriculum FindByNextLevelCurriculum(Skill.Type type, int level)
        {
            return Game.Mst.SkillCurriculums.Find(
                (s) => s.SkillLevel == level && s.SkillType == type);
        }
    }
}

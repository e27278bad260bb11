/*
 * Wraps one row of the skill-point table, which pairs a skill type and level with the points
 * needed to reach that level. The static helpers scan the global Game.Mst.SkillPoints table. They
 * find the next level's cost, a row by type and level, all rows of a type, the level reached by a
 * point total, and the highest level of a type.
 */
using System;
using System.Collections.Generic;
using Data;

namespace Model
{
    public class MstSkillPoint
    {
        Data.MstSkillPoint data;

        public MstSkillPoint(Data.MstSkillPoint data){
            this.data = data;
        }


        public Skill.Type SkillType
        {
            get{
                return this.data.skillType;
            }
        }

        public int Level
        {
            get{
                return this.data.level;
            }
        }

        public int RequiredPoint
        {
            get{
                return this.data.requiredPoint;
            }
        }

        //次のレベルに必要なスキルポイント
        public static int NextLevelRequiredExpPoint(Skill.Type type, int skillLevel)
        {
            // Looks for the row at skillLevel + 1; when none exists, as past the top level, the
            // result is 0.
            var nextLevelSkillPoint = Game.Mst.SkillPoints.Find(m => m.SkillType == type && skillLevel + 1 == m.Level);
            return nextLevelSkillPoint == null ? 0 : nextLevelSkillPoint.RequiredPoint;
        }

        public static MstSkillPoint FindBySkillTypeAndLv(Skill.Type type, int lv)
        {
            return Game.Mst.SkillPoints.Find(
                (s) => s.SkillType == type && s.Level == lv);
        }

        public static List<MstSkillPoint> FindBySkillType(Skill.Type type)
        {
            return Game.Mst.SkillPoints.FindAll(
                (s) => s.SkillType == type);
        }

        public static int LevelForPoint(Skill.Type type, int point)
        {
            // Starts at 0, so a point total below every threshold, or a type with no rows, returns
            // 0.
            int level = 0;

            foreach (var concentrationPoint in Game.Mst.SkillPoints) {
                // Scans all rows without needing them sorted and keeps the highest level whose
                // threshold is met: with thresholds 0, 100 and 250 for levels 1 to 3, 180 points
                // gives level 2.
                if (concentrationPoint.SkillType == type &&
                    concentrationPoint.RequiredPoint <= point &&
                    level < concentrationPoint.Level) {
                    level = concentrationPoint.Level;
                }
            }

            return level;
        }

        public static MstSkillPoint FindMaximumLevel(Skill.Type type)
        {
            var m_list = FindBySkillType(type);
            // Seeds from the first row, so a type with no rows makes the index throw; among equal
            // levels the earliest row is kept.
            MstSkillPoint result = m_list[0];

            foreach (var m in m_list)
            {
                if (result.Level < m.Level)
                {
                    result = m;
                }
            }

            return result;
        }
    }
}

/*
 * Read-only view over one raw achievement grade, giving the threshold, crystal and rank point
 * rewards, and the grade number that MstAchievement searches by.
 */
using UnityEngine;

namespace Model
{
	public class MstAchievementGrade
	{
		public Data.MstAchievementGrade data;

		public MstAchievementGrade(Data.MstAchievementGrade data)
		{
			this.data = data;
		}

		public int RequiredAmount { get { return this.data.requiredAmount; } }
		public int RewardCrystal { get { return this.data.rewardCrystal; } }
		public int RewardRankPoint { get { return this.data.rewardRankPoint; } }
		public int Number { get { return this.data.number; } }
	}
}

/*
 * Posts the achievement's master id to the reward receive endpoint, and the caller gets only
 * completion as Unit.
 */
using UniRx;
using UnityEngine;
using UniPromise;

namespace Api {
	public class AchievementApi : ServerApi {
		static readonly string path = "/api/achievement_rewards";
		// 報酬を受け取る
		public static Promise<Unit> ReceiveReward(Model.MstAchievement mstAchievement) {
			var param = new WWWForm();
			param.AddField ("mst_achievement_id", mstAchievement.Id);
			return Post(path + "/receive", param).AsUnit();
		}
	}
}

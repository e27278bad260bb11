/*
 * Drives the balloon on the server: load a user's balloon, create one, ship it, or delete it to
 * retry after a crash. It also lists and claims rewards. Shipping resolves with a
 * BalloonModel.Point, while Refresh and ReceiveReward pass back only completion.
 */
using UnityEngine;
using UniRx;
using UniPromise;

namespace Api {
	public class BalloonApi : ServerApi {
		static readonly string basePath = "/api/balloons";
		/// <summary>
		/// 読み込み
		/// </summary>
		public static Promise<BalloonModel> Load(int userId) {
			var param = new WWWForm ();
			param.AddField ("user_id", userId);
			return Get<BalloonModel>(basePath, param);
		}
		/// <summary>
		/// 新規作成
		/// </summary>
		public static Promise<BalloonModel> Create() {
			return Post<BalloonModel>(basePath);
		}
		/// <summary>
		/// 出発
		/// </summary>
		public static Promise<BalloonModel.Point> Shipping(BalloonModel balloon) {
			// Sends no form; the balloon is identified only by its id in the path.
			return Patch<BalloonModel.Point>(MakePath(basePath, balloon.id, "shipping"));
		}
		/// <summary>
		/// 墜落して再挑戦
		/// </summary>
		public static Promise<Unit> Refresh(BalloonModel balloon) {
			return Delete(MakePath(basePath, balloon.id)).AsUnit();
		}

		/// <summary>
		/// 報酬一覧
		/// </summary>
		public static Promise<BalloonRewardModel.CurrentState> GetRewardsIndex() {
			return Get<BalloonRewardModel.CurrentState>(basePath + "/rewards");
		}

		/// <summary>
		/// 報酬受取
		/// </summary>
		public static Promise<Unit> ReceiveReward(int evtBalloonRewardId) {
			var param = new WWWForm ();
			param.AddField ("evt_balloon_reward_id", evtBalloonRewardId);
			return Post (basePath + "/rewards/receive", param).AsUnit();
		}
	}
}

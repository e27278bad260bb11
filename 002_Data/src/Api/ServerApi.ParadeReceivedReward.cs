/*
 * Claims a parade reward set by patching its evt_parade_reward_id to /api/parade/rewards/receive.
 * The response is dropped and callers receive Unit.
 */
using UnityEngine;
using UniRx;
using UniPromise;

namespace Api
{
	/// <summary>
	/// 有効期限が切れた報酬受取用のAPI
	/// </summary>
	public class ParadeReceivedRewardApi : ServerApi
	{
		static readonly string basePath = "/api/parade/rewards";

		/// <summary>
		/// 冠任チケットを受け取る
		/// </summary>
		/// <param name="evtParadeRewardId">受け取る冠任チケット集合のID</param>
		public static Promise<Unit> Receive(int evtParadeRewardId)
		{
			var param = new WWWForm();
			param.AddField("evt_parade_reward_id", evtParadeRewardId);
			return Patch(basePath + "/receive", param).AsUnit();
		}
	}
}

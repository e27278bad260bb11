/*
 * Talks to the parade noble under /api/parade/noble. Show, ChangeDemand, ReduceDemand and Appease
 * return the updated ParadeNoble, ReduceAngryTime drops the response, and Finish sends the cheer
 * points and returns the result. Only Appease and Finish send a form.
 */
using UnityEngine;
using UniRx;
using UniPromise;
using Data;

namespace Api
{
	/// <summary>
	/// パレード貴族用のAPI
	/// </summary>
	public class ParadeNobleApi : ServerApi
	{
		static readonly string basePath = "/api/parade/noble";

		/// <summary>
		/// 永続ソケットにて内容を取得したい際に使用します
		/// </summary>
		public static Promise<ParadeNoble> Show()
		{
			return Get<ParadeNoble>(basePath);
		}

		/// <summary>
		/// 要求を変更する
		/// </summary>
		public static Promise<ParadeNoble> ChangeDemand()
		{
			return Patch<ParadeNoble>(basePath + "/change_demand");
		}

		/// <summary>
		/// 要求を貴族の見習い兵士で減らす
		/// </summary>
		public static Promise<ParadeNoble> ReduceDemand()
		{
			return Patch<ParadeNoble>(basePath + "/reduce_demand");
		}

		/// <summary>
		/// 指定の見習い兵士で貴族をなだめる
		/// </summary>
		public static Promise<ParadeNoble> Appease(ParadeMemberModel member)
		{
			var param = new WWWForm();
			// The form takes AvatarId.Value, the underlying value of the member's avatar id.
			param.AddField("avatar_id", member.AvatarId.Value);
			return Patch<ParadeNoble>(basePath + "/appease", param);
		}

		/// <summary>
		/// 怒り状態を残り時間20分短縮させます
		/// </summary>
		public static Promise<Unit> ReduceAngryTime()
		{
			return Patch(basePath + "/reduce_angry_time").AsUnit();
		}

		/// <summary>
		/// 報酬を受け取る
		/// 成功時は新子猫となるお客がassignable_avatarsに存在します
		/// </summary>
		public static Promise<ParadeNobleResult> Finish(int cheerPoint, bool penalty = false)
		{
			var param = new WWWForm();
			param.AddField("cheer_point", cheerPoint);
			// penalty is sent only when true, so a call with the default false posts only
			// cheer_point.
			if (penalty) param.AddField("penalty", "true");
			return Patch<ParadeNobleResult>(basePath + "/finish", param);
		}
	}
}

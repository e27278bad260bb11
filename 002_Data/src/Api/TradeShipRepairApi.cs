/*
 * Starts a trade-ship repair and adds avatars to it. Both calls send the avatar ids as a repeated
 * "add_avatar_ids[]" field and resolve with the TradeShipRepair. Create posts to the base path,
 * while AddAvatar patches "/add_avatars".
 */
using UniPromise;
using System.Collections.Generic;
using Data;
using UnityEngine;

namespace Api
{
	public class TradeShipRepairApi : ServerApi
	{
		static readonly string basePath = "/api/trade_ship/repair";

		/// <summary>
		/// An empty id list sends a form with no fields.
		/// </summary>
		public static Promise<TradeShipRepair> Create(List<int> addRepairAvatarIds) {
			WWWForm param = new WWWForm ();
			addRepairAvatarIds.ForEach ((int id) => param.AddField ("add_avatar_ids[]", id));

			return Post<TradeShipRepair> (basePath, param);
		}
		public static Promise<TradeShipRepair> AddAvatar(List<int> addRepairAvatarIds) {

			WWWForm param = new WWWForm ();
			addRepairAvatarIds.ForEach ((int id) => param.AddField ("add_avatar_ids[]", id));

			return Patch<TradeShipRepair> (basePath + "/add_avatars", param);
		}
	}
}

/*
 * Fills the avatar id into a path template. It then either reads the crystal cost for the next
 * child from the nextCrystal key, or posts the caller's crystal value to create a child, which
 * resolves as an AvatarModel.
 */
using System.Collections.Generic;
using UnityEngine;
using UniPromise;
using UniRx;

namespace Api {
	public class AvatarChildrenApi : ServerApi {
		static readonly string basePath = "/api/avatars/{0}/children";
		/// <summary>
		/// 必要な結晶計算
		/// </summary>
		public static Promise<int> CheckRequiredCrystals(AvatarModel avatar) {
			var path = string.Format (basePath, avatar.id);
			return Get<Dictionary<string, int>>(path).Select(d => d["nextCrystal"]);
		}
		/// <summary>
		/// 種付け
		/// </summary>
		public static Promise<AvatarModel> Impregnate(AvatarModel avatar, int crystalCheckSum) {
			var path = string.Format (basePath, avatar.id);
			var param = new WWWForm ();
			param.AddField ("crystal", crystalCheckSum);
			return Post<AvatarModel>(path, param);
		}
	}
}

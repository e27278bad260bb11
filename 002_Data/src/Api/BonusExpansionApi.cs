/*
 * Requests a house-bonus expansion for a category, adding is_renewal=true only when status is
 * true, and resolves with the GameTime under the houseExpandUntil key.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UniPromise;

namespace Api {
	public class BonusExpansionApi : ServerApi {
		static readonly string path = "/api/bonus_expansions";
		/// <summary>
		/// 家ボーナス増加ルーレット結果
		/// </summary>
		public static Promise<GameTime> HouseBonusExpand(int category, bool status) {
			var param = new WWWForm ();
			param.AddField ("category", category);
			if (status) param.AddField ("is_renewal", "true");
			return Patch<Dictionary<string, GameTime> >(path + "/house_bonus_expand", param).Select(d => d["houseExpandUntil"]);
		}
	}
}

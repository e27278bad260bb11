/*
 * Lists or reshuffles the help entries for one help type. Both methods send help_type as its
 * integer value and resolve with a BalloonHelpModel list, Index reading by GET and Shuffle
 * posting.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniPromise;

namespace Api {
	public class BalloonHelpApi : ServerApi {
		static readonly string basePath = "/api/balloons/helps";
		/// <summary>
		/// ヘルプ一覧
		/// </summary>
		public static Promise<List<BalloonHelpModel>> Index(BalloonCargoModel.HelpType helpType) {
			var param = new WWWForm ();
			param.AddField ("help_type", (int)helpType);
			return Get<List<BalloonHelpModel>>(basePath, param);
		}
		/// <summary>
		/// ヘルプ更新
		/// </summary>
		public static Promise<List<BalloonHelpModel>> Shuffle(BalloonCargoModel.HelpType helpType) {
			var param = new WWWForm ();
			param.AddField ("help_type", (int)helpType);
			return Post<List<BalloonHelpModel>>(basePath + "/shuffle", param);
		}
	}
}

/*
 * Requests one page of the balloon ranking; page and userId are optional, and a null one is left
 * out of the form entirely.
 */
using UnityEngine;
using UniRx;
using UniPromise;

namespace Api {
public class BalloonRankingApi : ServerApi {
	static readonly string basePath = "/api/balloons/ranking";
	/// <summary>
	/// ランキング一覧
	/// </summary>
	public static Promise<BalloonRankingModel.Page> Index(int? page, int? userId) {
		var param = new WWWForm ();
		if (page.HasValue) {
			param.AddField ("page", page.Value);
		}
		if (userId.HasValue) {
			param.AddField ("user_id", userId.Value);
		}
		return Get<BalloonRankingModel.Page>(basePath, param);
	}
}
}

/*
 * Reads parade rankings. PointRanking, AverageTimeRanking, OwnPointRanking and
 * OwnAverageTimeRanking all call GetRanking. GetRanking appends a sub-path (empty for points,
 * /average_time for average time) and sends either a page or a user id. Current reads the player's
 * own current ranking on its own path.
 */
using UnityEngine;
using UniRx;
using UniPromise;
using Data;

namespace Api
{
	/// <summary>
	/// パレードランキング用のAPI
	/// </summary>
	public class ParadeRankingApi : ServerApi
	{
		static readonly string basePath = "/api/parade/ranking";

		/// <summary>
		/// 現在の自分のランキング情報を取得
		/// </summary>
		public static Promise<ParadeCurrentRanking> Current()
		{
			return Get<ParadeCurrentRanking>(basePath + "/current");
		}

		/// <summary>
		/// 獲得ポイント順のランキング情報を取得する
		/// ページネーションあり劇場版と親密度ポイントランキングで共用
		/// </summary>
		public static Promise<ParadeRanking> PointRanking(int page = 1)
		{
			// userId is null here, so only the page is sent. The page defaults to 1.
			return GetRanking(string.Empty, page, null);
		}

		/// <summary>
		/// レベルあたりの平均開催時間ランキング情報を取得する
		/// ページネーションあり劇場版と親密度レベル平均時間ランキングで共用
		/// </summary>
		public static Promise<ParadeRanking> AverageTimeRanking(int page = 1)
		{
			return GetRanking("/average_time", page, null);
		}

		/// <summary>
		/// ランキング画面から近所さん詳細を開いた際に、ユーザーのランキング情報を取得する
		/// </summary>
		public static Promise<ParadeRanking> OwnPointRanking(int userId)
		{
			// page is null here, so only user_id is sent, and the call goes to the base path.
			return GetRanking(string.Empty, null, userId);
		}

		/// <summary>
		/// ランキング画面から近所さん詳細を開いた際に、ユーザーのランキング情報を取得する
		/// </summary>
		public static Promise<ParadeRanking> OwnAverageTimeRanking(int userId)
		{
			return GetRanking("/average_time", null, userId);
		}

		static Promise<ParadeRanking> GetRanking(string apiPath, int? page, int? userId)
		{
			var param = new WWWForm();
			// ToString on the nullable gives the number's text, so 2 becomes "2". A null argument
			// adds no field, and the public callers each pass exactly one of the two.
			if (page.HasValue) param.AddField("page", page.ToString());
			if (userId.HasValue) param.AddField("user_id", userId.ToString());
			return Get<ParadeRanking>(basePath + apiPath, param);
		}
	}
}

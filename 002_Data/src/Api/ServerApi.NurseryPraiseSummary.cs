/*
 * Reads and claims praise reports. Index and Show fetch raw Data records and wrap them in model
 * objects through Select. ReceiveReward posts the ids to claim and wraps the single summary the
 * server returns.
 */
using System.Collections.Generic;

using UnityEngine;
using UniPromise;

namespace Api
{
	public class NurseryPraiseSummaryApi : ServerApi
	{
		static readonly string path = "/api/nursery_praise_summaries";

		/// <summary>
		/// 褒めレポート一覧を取得します
		/// </summary>
		/// <returns>褒めレポート一覧</returns>
		/// <param name="received">受け取ったフラグ</param>
		/// <param name="page">ページネーションで使用する</param>
		public static Promise<NurseryPraisePagerModel> Index(bool received, int page)
		{
			var param = new WWWForm();
			// The received field is sent only when true, so false leaves the field out rather than
			// sending it. Its text comes from bool.ToString, which gives "True".
			if (received) param.AddField("received", received.ToString());
			param.AddField("page", page);
			return Get<Data.Pager<Data.NurseryPraiseSummary>>(path, param)
			.Select<NurseryPraisePagerModel>(
				data => new NurseryPraisePagerModel(data)
			);
		}

		/// <summary>
		/// 指定の褒めレポートを取得します
		/// </summary>
		/// <param name="id">褒めレポートのID</param>
		/// <returns>褒めレポート</returns>
		public static Promise<NurseryPraiseSummaryModel> Show(int id)
		{
			return Get<Data.NurseryPraiseSummary>(path + "/" + id)
			.Select<NurseryPraiseSummaryModel>(
				data => new NurseryPraiseSummaryModel(data)
			);
		}

		/// <summary>
		/// 褒めレポートの報酬を受け取る
		/// </summary>
		/// <returns>残りのレポート</returns>
		/// <param name="ids">ユーザーの褒めレポートId</param>
		public static Promise<NurseryPraiseSummaryModel> ReceiveReward(List<int> ids)
		{
			var param = new WWWForm();
			// Each id is added as a repeated nursery_praise_summary_ids[] field. An empty list
			// posts a form with no fields.
			foreach (var id in ids)
				param.AddField("nursery_praise_summary_ids[]", id);
			return Post<Data.NurseryPraiseSummary>(path + "/receive_reward", param)
			.Select<NurseryPraiseSummaryModel>(
				data => new NurseryPraiseSummaryModel(data)
			);
		}
	}
}

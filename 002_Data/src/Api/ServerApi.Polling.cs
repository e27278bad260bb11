/*
 * Polls the server for changes since the given time, sent as requested_at in the "R" format, and
 * returns the raw PollingResult.
 */
using UnityEngine;
using UniPromise;

namespace Api
{
	public class PollingApi : ServerApi
	{
		static string path = "/api/polling";

		/// <summary>
		/// ポーリング情報を取得します
		/// </summary>
		public static Promise<Data.PollingResult> Index(GameTime lastRequestedAt)
		{
			var param = new WWWForm();
			param.AddField("requested_at", lastRequestedAt.ToString("R"));
			return Get<Data.PollingResult>(path, param);
		}
	}
}

/*
 * Fetches every announcement in one parameterless GET and resolves with the list deserialized as
 * AnnouncementModel.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UniPromise;

namespace Api {
	public class AnnouncementApi : ServerApi {
		static readonly string path = "/api/announcements";
		/// <summary>
		/// 全アナウンス一覧を取得する
		/// </summary>
		public static Promise<List<AnnouncementModel> > Index() {
			return Get<List<AnnouncementModel> > (path);
		}
	}
}

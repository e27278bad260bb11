/*
 * Lists, adds and removes bookmarked users by user id. Index hands back the raw Data.Friend list,
 * while Create wraps its single result in a FriendModel.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UniPromise;

namespace Api {
	public class BookmarkApi : ServerApi {
		static readonly string path = "/api/bookmarks";
		/// <summary>
		/// ブックマーク一覧
		/// </summary>
		public static Promise<List<Data.Friend> > Index() {
			return Get<List<Data.Friend>> (path);
		}
		/// <summary>
		/// ブックマーク登録
		/// </summary>
		public static Promise<FriendModel> Create(int userId) {
			var param = new WWWForm ();
			param.AddField ("to_user_id", userId);
			return Post<Data.Friend>(path, param).Select(d => new FriendModel(d));
		}
		/// <summary>
		/// ブックマーク解除
		/// </summary>
		public static Promise<Unit> Remove(int userId) {
			var param = new WWWForm ();
			// Sent as text here but as an int in Create; WWWForm writes ints as decimal text, so
			// the field value is the same.
			param.AddField ("to_user_id", userId.ToString());
			return Delete(path + "/remove", param).AsUnit();
		}
	}
}

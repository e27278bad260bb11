/*
 * Reads the friend dispatcher list by GET, or posts to the shuffle endpoint to get a fresh list of
 * the same type.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UniPromise;

namespace Api {
	public class BusinessFriendDispatcherApi : ServerApi {
		static readonly string basePath = "/api/businesses/friend_dispatchers";
		/// <summary>
		/// 一覧
		/// </summary>
		public static Promise<List<BusinessFriendDispatcherModel>> Index() {
			return Get<List<BusinessFriendDispatcherModel>>(basePath);
		}
		/// <summary>
		/// 更新
		/// </summary>
		public static Promise<List<BusinessFriendDispatcherModel> > Shuffle() {
			return Post<List<BusinessFriendDispatcherModel>>(basePath + "/shuffle");
		}
	}
}

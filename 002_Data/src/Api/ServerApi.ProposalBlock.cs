/*
 * Manages users blocked from sending proposals. Index fetches a page of blocked users as Friend
 * records and wraps the pager in a FriendPagerModel. Block posts and UnBlock deletes the same
 * user_id form on one path.
 */
using UnityEngine;
using UniRx;
using UniPromise;

namespace Api
{
	public class ProposalBlockUserApi : ServerApi
	{
		static readonly string path = "/api/proposal_block_users";

		/// <summary>
		/// 現在のブロック済みリスト一覧を取得します
		/// </summary>
		/// <returns>一覧</returns>
		public static Promise<FriendPagerModel> Index(int page)
		{
			var param = new WWWForm();
			// The page is added as a string here, while the other calls add int fields. The int
			// form of AddField also stores the value as text.
			param.AddField("page", page.ToString());
			return Get<Data.Pager<Data.Friend>>(path, param)
				.Select(
					data => new FriendPagerModel(data)
				);
		}

		/// <summary>
		/// 指定ユーザーをブロックしフレンド申請を受け付けなくします
		/// </summary>
		public static Promise<Unit> Block(int userId)
		{
			var param = new WWWForm();
			param.AddField("user_id", userId);
			return Post(path, param).AsUnit();
		}

		/// <summary>
		/// 指定ユーザーをブロック解除しフレンド申請を受け付けるようにします
		/// </summary>
		public static Promise<Unit> UnBlock(int userId)
		{
			var param = new WWWForm();
			param.AddField("user_id", userId);
			return Delete(path, param).AsUnit();
		}
	}
}

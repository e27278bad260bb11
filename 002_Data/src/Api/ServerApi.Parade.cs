/*
 * Covers the player's own parade: reading bundles, diffs and the parade itself, starting it,
 * assigning members or OB, and shortening manneri and re-enable times. Each method builds a
 * WWWForm where one is needed, calls the inherited Get, Post or Patch helper on paths under
 * /api/parade, and returns that promise. Create posts to the base path, while Start patches
 * /start. Each crystal variant sends the same form as its plain counterpart and differs only in
 * the endpoint.
 */
using System.Collections.Generic;

using UnityEngine;
using UniRx;
using UniPromise;
using Data;

namespace Api
{
	public class ParadeApi : ServerApi
	{
		static readonly string basePath = "/api/parade";

		/// <summary>
		/// 一覧を取得します
		/// </summary>
		public static Promise<ParadeBundle> Bundle()
		{
			return Get<ParadeBundle>(basePath + "/bundle");
		}

		/// <summary>
		/// 近所さんの一覧を取得します
		/// </summary>
		public static Promise<ParadeBundle> NeighborBundle(int userId)
		{
			var param = new WWWForm();
			// NeighborBundle reads another user's bundle by sending that user's id, whereas Bundle
			// sends no form.
			param.AddField("user_id", userId);
			return Get<ParadeBundle>(basePath + "/neighbor_bundle", param);
		}

		/// <summary>
		/// 差分を取得します
		/// </summary>
		public static Promise<ParadeBundleDiff> Diff(GameTime lastRequestedAt)
		{
			var param = new WWWForm();
			// The last request time is sent as text from ToString("R"), the same format the
			// polling call uses.
			param.AddField("requested_at", lastRequestedAt.ToString("R"));
			return Get<ParadeBundleDiff>(basePath + "/diff", param);
		}

		/// <summary>
		/// パレードを取得
		/// </summary>
		/// <returns>The show.</returns>
		public static Promise<Parade> Show()
		{
			return Get<Parade>(basePath);
		}

		/// <summary>
		/// パレードを開始する
		/// </summary>
		/// <returns>The create.</returns>
		public static Promise<Parade> Create()
		{
			return Post<Parade>(basePath);
		}

		/// <summary>
		/// パレードメンバーを指定
		/// </summary>
		/// <returns>The members.</returns>
		/// <param name="addAvatarIds">Add avatar identifiers.</param>
		/// <param name="removeMemberIds">Remove member identifiers.</param>
		/// <param name="isMandatory">強制指定モードかどうか</param>
		public static Promise<List<ParadeMember>> AssignMembers(List<int> addAvatarIds, List<int> removeMemberIds, bool isMandatory)
		{
			var param = new WWWForm();
			// is_mandatory is sent only when true, so a false value leaves it absent.
			if (isMandatory) param.AddField("is_mandatory", "true");

			// Both lists must be non-null because ForEach is called on them. Each id becomes a
			// repeated add_avatar_ids[] or remove_member_ids[] entry, and empty lists add no
			// fields.
			addAvatarIds.ForEach(id => param.AddField("add_avatar_ids[]", id));
			removeMemberIds.ForEach(id => param.AddField("remove_member_ids[]", id));

			return Patch<List<ParadeMember>>(basePath + "/assign_members", param);
		}

		/// <summary>
		/// パレードメンバーにOBを指定
		/// </summary>
		/// <param name="isMandatory">強制指定モードかどうか</param>
		public static Promise<ParadeAssignOb> AssignOb(bool isMandatory)
		{
			var param = new WWWForm();
			if (isMandatory) param.AddField("is_mandatory", "true");

			return Patch<ParadeAssignOb>(basePath + "/assign_ob", param);
		}

		/// <summary>
		/// パレードを開始する
		/// </summary>
		/// <returns>The start.</returns>
		public static Promise<Parade> Start()
		{
			return Patch<Parade>(basePath + "/start");
		}

		/// <summary>
		/// メンバーのマンネリを10分減らす
		/// </summary>
		public static Promise<Unit> ReduceManneri(AvatarParadeManneriModel manneri)
		{
			var param = new WWWForm();
			// The member is named here by avatar id. ParadeMemberApi names the member by its
			// member id in the path instead.
			param.AddField("avatar_id", manneri.AvatarId);
			return Patch(basePath + "/reduce_manneri", param).AsUnit();
		}

		/// <summary>
		/// メンバーのマンネリを0分にする
		/// </summary>
		public static Promise<Unit> ReduceManneriWithCrystal(AvatarParadeManneriModel manneri)
		{
			var param = new WWWForm();
			param.AddField("avatar_id", manneri.AvatarId);
			return Patch(basePath + "/reduce_manneri_with_crystal", param).AsUnit();
		}

		/// <summary>
		/// パレードの再開可能時間を短縮する
		/// </summary>
		public static Promise<Parade> ReduceReEnableTime(int second)
		{
			var param = new WWWForm();
			// The seconds value is passed through unchanged, with no range check in this method.
			param.AddField("second", second);
			return Patch<Parade>(basePath + "/reduce_re_enable_time", param);
		}

		/// <summary>
		/// パレードの再開可能時間を使用せず、即解除する
		/// </summary>
		public static Promise<Parade> ReduceReEnableTimeWithCrystal(int second)
		{
			var param = new WWWForm();
			// This sends the same second field as ReduceReEnableTime and differs only in the
			// endpoint.
			param.AddField("second", second);
			return Patch<Parade>(basePath + "/reduce_re_enable_time_with_crystal", param);
		}
	}
}

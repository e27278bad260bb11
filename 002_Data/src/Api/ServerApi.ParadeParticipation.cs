/*
 * Covers joining other players' parades: paged lists of parades the player can join and has
 * joined, joining with chosen avatars or with OB, changing members of a joined parade, and
 * claiming rewards. The listing calls send a page field, while calls on an existing participation
 * put its id in the path. Create and CreateWithOb name the parade by the friend parade's id in the
 * form, and later calls use the participation's own id.
 */
using System.Collections.Generic;

using UnityEngine;
using UniRx;
using UniPromise;
using Data;

namespace Api
{
	/// <summary>
	/// パレード報酬受取用のAPI
	/// パレード参加用のAPI
	/// </summary>
	public class ParadeParticipationApi : ServerApi
	{
		static readonly string basePath = "/api/parade_participations";

		/// <summary>
		/// 参加可能な一覧を取得します
		/// </summary>
		public static Promise<Pager<ParadeParticipationSummary>> Participables(int page)
		{
			// The page number is sent as given. Participables and Index differ only in the path
			// they read.
			var param = new WWWForm();
			param.AddField("page", page);
			return Get<Pager<ParadeParticipationSummary>>(basePath + "/participables", param);
		}

		/// <summary>
		/// 参加した一覧を取得します
		/// </summary>
		public static Promise<Pager<ParadeParticipationSummary>> Index(int page)
		{
			var param = new WWWForm();
			param.AddField("page", page);
			return Get<Pager<ParadeParticipationSummary>>(basePath, param);
		}

		/// <summary>
		/// 指定したパレードに参加する
		/// </summary>
		/// <returns>The create.</returns>
		/// <param name="friendParade">参加するパレード</param>
		/// <param name="addAvatarIds">指定するお客ID</param>
		public static Promise<ParadeParticipation> Create(FriendParadeModel friendParade, List<int> addAvatarIds)
		{
			var param = new WWWForm();
			param.AddField("parade_id", friendParade.Id);
			// addAvatarIds must be non-null. Each id is added as a repeated add_avatar_ids[]
			// field, so an empty list joins with only parade_id sent.
			addAvatarIds.ForEach(id => param.AddField("add_avatar_ids[]", id));
			return Post<ParadeParticipation>(basePath, param);
		}

		/// <summary>
		/// オートパレードを使って参加する
		/// </summary>
		public static Promise<ParadeParticipationAssignOb> CreateWithOb(FriendParadeModel friendParade)
		{
			var param = new WWWForm();
			param.AddField("parade_id", friendParade.Id);
			return Post<ParadeParticipationAssignOb>(basePath + "/create_with_ob", param);
		}

		/// <summary>
		/// 指定したパレードにメンバーを指定する
		/// </summary>
		public static Promise<ParadeParticipation> AssignMembers(ParadeParticipationSummaryModel participation, List<int> addAvatarIds, List<int> removeMemberIds)
		{
			// For example, participation id 3 gives /api/parade_participations/3/assign_members.
			var path = basePath + "/" + participation.Id + "/assign_members";

			var param = new WWWForm();
			// Both lists must be non-null, and empty lists leave the form with no fields.
			addAvatarIds.ForEach(id => param.AddField("add_avatar_ids[]", id));
			removeMemberIds.ForEach(id => param.AddField("remove_member_ids[]", id));

			return Patch<ParadeParticipation>(path, param);
		}

		/// <summary>
		/// 指定したパレードにメンバーを指定する
		/// </summary>
		public static Promise<ParadeParticipationAssignOb> AssignOb(ParadeParticipationSummaryModel participation)
		{
			var path = basePath + "/" + participation.Id + "/assign_ob";
			// No form is sent, so the path alone identifies the participation.
			return Patch<ParadeParticipationAssignOb>(path);
		}

		/// <summary>
		/// 成功報酬を受け取る
		/// </summary>
		/// <returns>The rewards.</returns>
		public static Promise<ParadeParticipationResult> ReceiveRewards(ParadeParticipationModel participation)
		{
			var path = basePath + "/" + participation.Id + "/receive_rewards";
			// This takes a ParadeParticipationModel, not the summary model the assign calls use,
			// and reads its Id for the path.
			return Patch<ParadeParticipationResult>(path);
		}
	}
}

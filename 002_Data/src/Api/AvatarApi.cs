/*
 * Wraps the avatar endpoints under /api/avatars. Most methods build a path from the avatar's id,
 * fill a WWWForm and call a ServerApi verb. The response is then reduced to the one value callers
 * need, such as a rank-point gain, a dictionary entry or the name they passed in.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UniPromise;

namespace Api {
	public class AvatarApi : ServerApi {
		static readonly string basePath = "/api/avatars";
		// プロポーズ状況
		public static Promise<List<ProposalModel>> Proposals() {
			var path = basePath + "/proposals";
			return Get< List<ProposalModel> > (path);
		}
		/// <summary>
		/// アバターを一括取得する
		/// </summary>
		public static Promise<List<AvatarModel> > Batch(List<int> ids) {
			var param = new WWWForm ();
			// Each id goes under the same repeated key ids[], so a list of 3 and 7 sends ids[]=3
			// and ids[]=7; an empty list sends a form with no fields.
			ids.ForEach (id => {
				param.AddField("ids[]", id);
			});
			return Get<List<AvatarModel> >(basePath + "/batch", param);
		}
		/// <summary>
		/// アバター取得
		/// </summary>
		public static Promise<AvatarModel> Show(int avatarId) {
			var path = basePath + "/" + avatarId.ToString();
			return Get<AvatarModel>(path);
		}
		/// <summary>
		/// 名前変更
		/// </summary>
		public static Promise<string> UpdateName(AvatarModel avatar, string name) {
			var path = basePath + "/" + avatar.id;
			var param = new WWWForm ();
			param.AddField ("name", name);
			// Resolves with the name that was passed in, not with anything read from the response.
			return Patch(path, param).Select(d => name);
		}
		/// <summary>
		/// 確定する
		/// </summary>
		public static Promise<Unit> Clarify(AvatarModel avatar, int targetAvatarUserId) {
			var path = basePath + "/" + avatar.id + "/clarify";
			var param = new WWWForm ();
			param.AddField ("target_avatar_user_id", targetAvatarUserId);
			return Patch (path, param).AsUnit();
		}

		public static Promise<int> Retire(AvatarModel avatar) {
			var path = basePath + "/" + avatar.id + "/retire";
			// Only the rank-point gain is kept from the result; Inherit below reads the same field
			// but sends PUT instead of PATCH.
			return Patch<Data.AvatarRetireResult> (path).Select (d => d.increaseRankPoint);
		}

		/// <summary>
		/// 遺産相続実行
		/// </summary>
		/// <returns>The inherit.</returns>
		/// <param name="avatar">Avatar.</param>
		public static Promise<int> Inherit(AvatarModel avatar) {
			var path = basePath + "/" + avatar.id + "/inherit";
			return Put<Data.AvatarRetireResult> (path).Select (d => d.increaseRankPoint);
		}

		/// <summary>
		/// 結婚活動の有効化
		/// </summary>
		public static Promise<bool> ToggleMarriageActivity(AvatarModel avatar) {
			var path = basePath + "/" + avatar.id + "/marriage_activation";
			var param = new WWWForm ();
			// Sends deactivation=true only when the avatar is currently active; an inactive avatar
			// sends an empty form.
			if (avatar.marriageActivity) {
				param.AddField ("deactivation", "true");
			}
			// The lambda reads avatar.marriageActivity when the response arrives, not when the
			// request was sent, and returns its negation: true resolves to false.
			return Patch (path, param).Select (res => !avatar.marriageActivity);
		}
		/// <summary>
		/// パワーアップ
		/// </summary>
		public static Promise<int> PowerUp(AvatarModel avatar, Model.MstItem mstItem) {
			var path = string.Format ("{0}/{1}/power_up", basePath, avatar.id);
			var param = new WWWForm ();
			param.AddField ("mst_item_id", mstItem.Id);
			// The response must carry an upperValue key; only that number is returned.
			return Patch<Dictionary<string, int> >(path, param).Select(d => d["upperValue"]);
		}
		/// <summary>
		/// 特性操作
		/// </summary>
		public static Promise<Unit> SaveManipulatedTrait(AvatarModel avatar) {
			var path = string.Format ("{0}/{1}/traits/manipulate", basePath, avatar.id);
			var param = new WWWForm ();
			// Every entry of avatar.trait goes under the repeated key trait[], in list order.
			avatar.trait.ForEach (t => {
				param.AddField ("trait[]", t);
			});
			return Patch (path, param).AsUnit();
		}
		/// <summary>
		/// 結婚確認URLの取得
		/// </summary>
		public static Promise<string> MarriageUrl(AvatarModel avatar) {
			var path = string.Format ("{0}/{1}/marriage_url", basePath, avatar.id);
			return Get<Dictionary<string, string> >(path).Select(d => d["url"]);
		}
	}
}

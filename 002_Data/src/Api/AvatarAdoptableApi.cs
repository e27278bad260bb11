/*
 * Lists adoption candidates as NPC avatars and turns a chosen candidate into an avatar,
 * identifying it to the server by its hashCode. Adopt and ForceAdopt send the same form and differ
 * only in endpoint; per its summary, ForceAdopt is the one that works past the creation limit.
 */
using UniRx;
using UnityEngine;
using UniPromise;

namespace Api {
	public class AvatarAdoptableApi : ServerApi {
		static readonly string path = "/api/avatars/adoptables";
		/// <summary>
		/// 養子候補一覧
		/// </summary>
		public static Promise<NpcAvatarModel[]> Candidates() {
			return Get<NpcAvatarModel[]>(path + "/candidates");
		}
		/// <summary>
		/// 養子候補からアバター作成
		/// </summary>
		public static Promise<Data.AvatarAdopted> Adopt(NpcAvatarModel candidate) {
			var param = new WWWForm ();
			param.AddField("id", candidate.hashCode);
			return Post<Data.AvatarAdopted> (path, param);
		}
		/// <summary>
		/// 作成人数オーバーしても養子候補からアバター作成
		/// </summary>
		public static Promise<Data.AvatarAdopted> ForceAdopt(NpcAvatarModel candidate) {
			var param = new WWWForm ();
			param.AddField("id", candidate.hashCode);
			return Post<Data.AvatarAdopted> (path + "/force_create", param);
		}

	}
}

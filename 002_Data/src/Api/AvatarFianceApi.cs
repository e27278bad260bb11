/*
 * Calls the fiance endpoints that list fiances, draw candidates for an avatar, clear them and
 * propose. Every method but Index identifies the avatar by the form field avatar_id; Candidates
 * sends it with PATCH and Pass sends it with DELETE.
 */
using UniRx;
using UnityEngine;
using UniPromise;

namespace Api {
	public class AvatarFianceApi : ServerApi {
		static readonly string path = "/api/avatars/fiance";
		/// <summary>
		/// 婚約者一覧
		/// </summary>
		public static Promise<FianceAvatarModel[]> Index() {
			return Get<FianceAvatarModel[]>(path);
		}
		/// <summary>
		/// 婚約候補一覧
		/// </summary>
		public static Promise<FianceAvatarModel[]> Candidates(AvatarModel avatar) {
			var param = new WWWForm ();
			param.AddField ("avatar_id", avatar.id.Value);
			return Patch<FianceAvatarModel[]>(path + "/candidates", param);
		}
		/// <summary>
		/// 婚約初期化
		/// </summary>
		public static Promise<Unit> Pass(AvatarModel forAvatar) {
			var param = new WWWForm ();
			param.AddField ("avatar_id", forAvatar.id.Value);
			return Delete (path + "/pass", param).AsUnit ();
		}
		/// <summary>
		/// プロポーズ
		/// </summary>
		public static Promise<AvatarModel> Propose(FianceAvatarModel fiance) {
			var param = new WWWForm ();
			// The target avatar comes from the fiance entry's forAvatarId, and hash_code picks the
			// candidate.
			param.AddField ("avatar_id", fiance.forAvatarId);
			param.AddField ("hash_code", fiance.hashCode);
			return Post<AvatarModel>(path + "/propose", param);
		}
	}
}

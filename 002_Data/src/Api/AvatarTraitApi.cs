/*
 * Fetches the bundle of unique avatar traits in one parameterless GET.
 */
using UniRx;
using UnityEngine;
using UniPromise;

namespace Api {
	public class AvatarTraitApi : ServerApi {
		/// <summary>
		/// ユニークな特性一覧
		/// </summary>
		public static Promise<AvatarTraitsBundle> UniqueTraits() {
			return Get<AvatarTraitsBundle>("/api/avatars/unique_traits");
		}
	}
}

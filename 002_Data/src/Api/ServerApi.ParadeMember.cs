/*
 * Shortens a parade member's manneri by putting the member id in the path and patching with no
 * form. Both methods drop the response.
 */
using UniRx;
using UniPromise;

namespace Api
{
	/// <summary>
	/// パレードメンバー用のAPI
	/// </summary>
	public class ParadeMemberApi : ServerApi
	{
		static readonly string basePath = "/api/parade/members";

		/// <summary>
		/// メンバーのマンネリを10分減らす
		/// </summary>
		public static Promise<Unit> ReduceManneri(ParadeMemberModel member)
		{
			// For example, member id 5 gives /api/parade/members/5/reduce_manneri.
			var path = basePath + "/" + member.Id + "/reduce_manneri";
			return Patch(path).AsUnit();
		}

		/// <summary>
		/// メンバーのマンネリを0分にする
		/// </summary>
		public static Promise<Unit> ReduceManneriWithCrystal(ParadeMemberModel member)
		{
			var path = basePath + "/" + member.Id + "/reduce_manneri_with_crystal";
			return Patch(path).AsUnit();
		}
	}
}

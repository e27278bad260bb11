/*
 * Acts on one balloon cargo at a time and always addresses it by cargo.id in the path. Packing,
 * alchemized packing, sending help, redrawing and marking ready each map to their own PATCH
 * endpoint.
 */
using UnityEngine;
using UniRx;
using UniPromise;

namespace Api {
	public class BalloonCargoApi : ServerApi {
		static readonly string basePath = "/api/balloons/cargos";

		/// <summary>
		/// 準備
		/// </summary>
		public static Promise<BalloonModel.Point> Pack(BalloonCargoModel cargo, bool isHome) {
			var param = new WWWForm ();
			param.AddField ("help_type", (int)cargo.helpType);
			param.AddField ("balloon_id", cargo.balloonId);
			// When isHome is false the form adds pool=true; otherwise the field is absent.
			if (!isHome) {
				param.AddField ("pool", "true");
			}
			return Patch<BalloonModel.Point>(MakePath(basePath, cargo.id, "pack"), param);
		}
		/// <summary>
		/// 錬金後への準備
		/// </summary>
		public static Promise<BalloonModel.Point> AlchemizePack(BalloonCargoModel cargo, bool isHome) {
			// Sends the same form as Pack, with the same isHome rule; only the endpoint differs.
			var param = new WWWForm ();
			param.AddField ("help_type", (int)cargo.helpType);
			param.AddField ("balloon_id", cargo.balloonId);
			if (!isHome) {
				param.AddField ("pool", "true");
			}
			return Patch<BalloonModel.Point>(MakePath(basePath, cargo.id, "alchemize_pack"), param);
		}
		/// <summary>
		/// 荷物の送信
		/// </summary>
		public static Promise<Unit> Help(BalloonCargoModel cargo, BalloonCargoModel.HelpType help) {
			var param = new WWWForm ();
			// The help type comes from the argument, not from cargo.helpType as in the packing
			// calls.
			param.AddField ("help_type", (int)help);
			return Patch(MakePath(basePath, cargo.id, "help"), param).AsUnit();
		}
		/// <summary>
		/// 準備し直し
		/// </summary>
		public static Promise<BalloonCargoModel> Redraw(BalloonCargoModel cargo) {
			// Sends no form and resolves with a new BalloonCargoModel built from the response.
			return Patch<BalloonCargoModel>(MakePath(basePath, cargo.id, "redraw"));
		}
		/// <summary>
		/// 出発準備完了
		/// </summary>
		public static Promise<Unit> Ready(BalloonCargoModel cargo) {
			return Patch (MakePath (basePath, cargo.id, "ready")).AsUnit ();
		}
	}
}

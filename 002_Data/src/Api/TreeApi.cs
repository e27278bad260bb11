/*
 * Sends per-tree actions to the server: chop down, alchemize-chop-down, collect and force ripen.
 * Each builds a path from the tree's id, as "/api/trees/{id}/{action}", sends no form, and
 * resolves with Unit. All of them use Delete except ForceRipen, which uses Post.
 */
using UniPromise;
using UnityEngine;
using UniRx;
using ZaldeTia;

namespace Api
{
	public class TreeApi : ServerApi
	{
		static readonly string path = "/api/trees";
		public static Promise<Unit> ChopDown(FacilityModel tree)
		{
			// Reads tree.id.Value to build the path. A tree with id 12 gives
			// "/api/trees/12/chop_down".
			return Delete (path + "/" + tree.id.Value + "/chop_down").AsUnit();
		}
		public static Promise<Unit> ChopDownWithAlchemize(FacilityModel tree)
		{
			return Delete(path + "/" + tree.id.Value + "/alchemize_chop_down").AsUnit();
		}
		public static Promise<Unit> Collect(FacilityModel tree)
		{
			return Delete(path + "/" + tree.id.Value + "/collect").AsUnit();
		}
		public static Promise<Unit> ForceRipen(FacilityModel tree)
		{
			return Post(path + "/" + tree.id.Value + "/force_ripen").AsUnit();
		}
	}
}

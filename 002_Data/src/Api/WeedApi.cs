/*
 * Wraps the weed endpoints. These list weeds, remove one (plainly or by alchemy), remove many by
 * id, and report grown weeds with their positions. Single removals put the weed's Id in the path,
 * while the bulk calls send the ids or positions in a form.
 */
using UnityEngine;
using ZaldeTia;
using System;
using UniRx;
using Data;
using UniPromise;
using System.Collections.Generic;

namespace Api
{
	public class WeedApi : ServerApi
	{
		static readonly string path = "/api/weeds";

		public static Promise<List<Weed>> Index()
		{
			return Get<List<Weed>> (path);
		}
		public static Promise<Weed> Remove(WeedModel weed)
		{
			return Delete<Weed> (string.Format("{0}/{1}/{2}", path, weed.Id, "remove"));
		}
		public static Promise<Weed> AlchemizeRemove(WeedModel weed)
		{
			return Delete<Weed> (string.Format("{0}/{1}/{2}", path, weed.Id, "alchemize_remove"));
		}
		public static Promise<List<Weed>> BulkRemove(List<int> weedIds)
		{
			WWWForm param = new WWWForm ();
			// Each id becomes one repeated "remove_weeds_id[]" field.
			weedIds.ForEach ((int id) => param.AddField ("remove_weeds_id[]", id));
			return Delete<List<Weed>> (path + "/bulk_remove", param);
		}
		public static Promise<Unit> Grow(List<WeedModel> weeds)
		{
			WWWForm param = new WWWForm ();
			// The key strings have no placeholder, so the Id argument to string.Format does not
			// change them. Every weed adds the same three keys in id, pos_u, pos_v order, and the
			// server groups them by that order.
			foreach(WeedModel weed in weeds)
			{
				param.AddField(string.Format("weeds[][id]", weed.Id), weed.Id);
				// The U and V values are read through .Value and sent as the weed's position.
				param.AddField(string.Format("weeds[][pos_u]", weed.Id), weed.U.Value);
				param.AddField(string.Format("weeds[][pos_v]", weed.Id), weed.V.Value);
			}
			return Patch (string.Format("{0}/{1}", path, "grow"), param).AsUnit ();
		}
	}
}

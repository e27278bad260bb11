/*
 * Wraps the current user's endpoints. These cover nickname changes, butler aid, receipt amounts,
 * pooling points, crystal distribution, visitor data, the push token, terms agreement and push
 * settings. Each call shares the "/api/user" path and sends at most a small form. Several reshape
 * the response: to the sent nickname, to one dictionary value, or to Unit.
 */
using System.Collections.Generic;
using System.Linq;
using UniPromise;
using UniRx;
using UnityEngine;
using Data;
using ZaldeTia;

namespace Api
{
	public class UserApi : ServerApi
	{

		static readonly string path = "/api/user";
		public static Promise<string> ChangeNickname(string nickname)
		{
			WWWForm param = new WWWForm ();
			param.AddField ("nickname", nickname);
			// Resolves with the nickname that was sent, not with anything read from the response.
			return Patch(path, param).Select ((HTTPResponse d) => nickname);
		}
		public static Promise<ItemModel[]> ButlerAid()
		{
			return Patch<ItemModel[]> (path + "/aid");
		}
		public static Promise<int> CheckReceipt()
		{
			// Reads the "amount" entry of the returned dictionary. If that key is missing, the
			// indexer throws KeyNotFoundException inside Select.
			return Get<Dictionary<string, int>> (path + "/receipt")
				.Select((Dictionary<string, int> d) => d["amount"]);
		}
		public static Promise<PoolingPoint> FlushPoolingPoint()
		{
			return Post<PoolingPoint> (path + "/flush_pooling_point");
		}
		public static Promise<CrystalDistribution> CrystalDistribution()
		{
			return Get<CrystalDistribution> (path + "/crystal_distribution");
		}
		public static Promise<VisitorBundle> VisitorBundle()
		{
			return Get<VisitorBundle> (path + "/visitor_bundle");
		}
        /// <summary>
        /// The request promise is not returned, so callers get no completion or failure signal.
        /// </summary>
        public static void RegisterPushToken(string token)
        {
            WWWForm param = new WWWForm();
            param.AddField("token", token);
			Post (path + "/register_push_token", param);
        }
		public static Promise<Unit> AgreeToTerms()
		{
			return Patch (path + "/agree_to_terms").AsUnit ();
		}
		public static Promise<Unit> UpdatePushNotification(bool enabled = false)
		{
			// When enabled is true, bool.ToString() sends "True". When it is false, the call sends
			// no form at all.
			if (enabled) {
				var param = new WWWForm ();
				param.AddField ("enabled", enabled.ToString());
				return Patch (path + "/push_notification", param).AsUnit ();
			}

			return Patch (path + "/push_notification").AsUnit();
		}
	}
}

/*
 * Reads the current business reward state with a GET and claims one reward with a POST. The two
 * calls share the rewards base path.
 */
using UniRx;
using UniPromise;
using UnityEngine;

namespace Api
{
    public class BusinessRewardApi : ServerApi
    {
        private static readonly string basePath = "/api/businesses/rewards";

        // GET /api/businesses/rewards
        public static Promise<BusinessRewardModel.CurrentState> Index()
        {
            return Get<BusinessRewardModel.CurrentState>(basePath);
        }

        // POST /api/businesses/rewards/receive
        public static Promise<Unit> Receive(int evtBusinessRewardId)
        {
            var payload = new WWWForm();
            // The reward is named by its event reward id in the form. The POST reply is discarded
            // through AsUnit.
            payload.AddField("evt_business_reward_id", evtBusinessRewardId);
            return Post(basePath + "/receive", payload).AsUnit();
        }
    }
}

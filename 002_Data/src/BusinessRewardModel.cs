/*
 * Static wrappers over BusinessRewardApi: Index fetches the player's business totals, rankings and
 * received reward ids as a CurrentState, and Receive claims the reward with the given id.
 */
using System.Collections.Generic;
using UniPromise;
using UniRx;

public class BusinessRewardModel : BaseModel
{

    public struct CurrentState
    {
        public int sumStartedCount;
        public int businessPoint;
        public int friendSupportPoint;
        public int? currentFriendSupportRanking;
        public int? currentRanking;
        public List<int> receivedRewardIds;
    }

    public static Promise<CurrentState> Index()
    {
        return Api.BusinessRewardApi.Index();
    }

    public static Promise<Unit> Receive(int evtBusinessRewardId)
    {
        return Api.BusinessRewardApi.Receive(evtBusinessRewardId);
    }
}

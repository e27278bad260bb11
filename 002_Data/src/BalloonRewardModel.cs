/*
 * Static calls for balloon event rewards: Index fetches the shipping total, points, ranking and
 * reward ids already received, and Receive claims one reward.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UniPromise;
using Api;


public class BalloonRewardModel : BaseModel
{
    public struct CurrentState
    {
        public int sumShippingCount;
        public int balloonPoint;
        public int? currentRanking;
        public List<int> receivedRewardIds;
    }

    public BalloonRewardModel() : base() {}

    public static UniPromise.Promise<CurrentState> Index()
    {
        return BalloonApi.GetRewardsIndex();
    }

    public static UniPromise.Promise<UniRx.Unit> Receive(int evtBalloonRewardId)
    {
        return BalloonApi.ReceiveReward(evtBalloonRewardId);
    }
}

/*
 * Holds the balloon event settings, with time-window checks, fever lookup, a bonus calculated from
 * owned facilities and a check for unclaimed rewards. The current event lives in Game.Evt.balloon,
 * which Exist and Current read.
 */
using UnityEngine;
using System.Collections.Generic;
using UniRx;

public class EvtBalloon
{
	public GameTime startAt;
	public GameTime endAt;
	public GameTime displayUntil;
	public string bannerPath;
	public string webUrl;
	public int dailyShipCount;
	public int shuffleIntervalSeconds;
	public int maxFriendHelpCount;
	public int maxNeighborHelpCount;
	public List<EvtBalloonReward> rewards;
	public List<EvtKingTrend> kingTrends;
	public List<EvtBalloonFever> fevers;

	public EvtBalloon ()
	{

	}

	public static bool Exist { get { return Game.Evt.balloon != null; } }
	public static EvtBalloon Current { get { return Game.Evt.balloon; } }

	/// <summary>
	/// Both bounds are inclusive. IsDisplay uses displayUntil instead of endAt as its end.
	/// </summary>
	public bool IsActive {
		get {
			var now = GameTime.Now;
			return startAt <= now && now <= endAt;
		}
	}

	public bool IsDisplay {
		get {
			var now = GameTime.Now;
			return startAt <= now && now <= displayUntil;
		}
	}

	public bool IsFever {
		get {
			var nowTime = GameTime.Now;
			return fevers.Exists (f => f.IsFever (nowTime));
		}
	}

	/// <summary>
	/// Returns the first fever whose window contains the current time, or null when none does.
	/// </summary>
	public EvtBalloonFever CurrentFever {
		get {
			var nowTime = GameTime.Now;
			return fevers.Find (f => f.IsFever (nowTime));
		}
	}

	/// <summary>
	/// Adds flat points to the point times the summed rate, with the product truncated: with
	/// TotalPoint 20 and TotalRate 0.15, a point of 100 gives 20 + 15 = 35.
	/// </summary>
	public int GetTotalKingTrend (int point)
	{
		return EvtKingTrend.TotalPoint (kingTrends) + (int)(point * EvtKingTrend.TotalRate (kingTrends));
	}

	/// <summary>
	/// Ranking rewards never count as completed, so only point and shipping rewards can make this
	/// return true.
	/// </summary>
	public bool ExistNotRecievedReward (BalloonRewardModel.CurrentState cs)
	{
		foreach (var reward in rewards.FindAll (r=>r.IsCompleted(cs))) {
			bool recievedReward = false;
			recievedReward = cs.receivedRewardIds.Exists (i=>i==reward.id);
			if (!recievedReward) {
				return true;
			}
		}
		return false;
	}
}

/*
 * Defines a business event reward, and its category selects the progress value that IsCompleted
 * compares with.
 */
using UnityEngine;
using UniRx;

public class EvtBusinessReward
{
	public enum Category {
		Point,
		Ranking,
		Starting,
		FriendSupportRanking,
	};
	public int id;
	public int evtBusinessId;
	public int? mstItemId;
	public int? money;
	public int? crystal;
	public int? mstDecorationFacilityId;
	public int? amount;
	public Category category;
	public int? point;
	public int? rankingLower;
	public int? rankingUpper;
	public int? startCount;
	public int? mvpCount;

	public EvtBusinessReward ()
	{
	}

	/// <summary>
	/// Point and Starting need point and startCount set, because Value on a null int? throws
	/// InvalidOperationException. Both ranking categories always return false.
	/// </summary>
	public bool IsCompleted (BusinessRewardModel.CurrentState cs)
	{
		switch (category) {
		case Category.Point:
			return cs.businessPoint >= point.Value;
		case Category.Ranking:
			return false;
		case Category.Starting:
			return cs.sumStartedCount >= startCount.Value;
		case Category.FriendSupportRanking:
			return false;
		default:
			return false;
		}
	}
}

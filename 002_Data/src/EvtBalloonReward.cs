/*
 * Defines a balloon event reward, and its category decides which progress value IsCompleted
 * compares against.
 */
using UnityEngine;
using UniRx;

public class EvtBalloonReward
{
	public enum Category {
		Point,
		Ranking,
		Shipping,
	};
	public int id;
	public int evtBalloonId;
	public int? mstItemId;
	public int? money;
	public int? crystal;
	public int? mstDecorationFacilityId;
	public int? amount;
	public Category category;
	public int? point;
	public int? rankingLower;
	public int? rankingUpper;
	public int? shippingCount;

	public EvtBalloonReward ()
	{
		
	}
	
	/// <summary>
	/// The threshold field that matches the category must be set, because Value on a null int?
	/// throws InvalidOperationException. Ranking always returns false here.
	/// </summary>
	public bool IsCompleted (BalloonRewardModel.CurrentState cs)
	{
		switch (category) {
		case Category.Point:
			return cs.balloonPoint >= point.Value;
		case Category.Ranking:
			return false;
		case Category.Shipping:
			return cs.sumShippingCount >= shippingCount.Value;
		default:
			return false;
		}
	}
}

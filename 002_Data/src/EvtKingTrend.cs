/*
 * Defines a facility-based event bonus, where each entry adds either flat points or a rate for
 * each owned facility of one master id, capped at amountMax.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UniRx;
using UniLinq;

[Serializable ()]
public class EvtKingTrend
{
	public enum BonusType {
		Point,
		Rate,
	}

	public int id;
	public int mstFacilityId;
	public EvtKingTrend.BonusType bonusType;
	public int point;
	public float rate;
	public int amountMax;

	public EvtKingTrend ()
	{

	}

	public bool IsPointType { get { return bonusType == BonusType.Point; } }
	public bool IsRateType { get { return bonusType == BonusType.Rate; } }

	/// <summary>
	/// Example: a point of 5 with four owned facilities and amountMax 3 adds 5 * 3 = 15. Rate-type
	/// entries are skipped here.
	/// </summary>
	public static int TotalPoint (List<EvtKingTrend> kingTrends)
	{
		int total = 0;
		foreach (var kt in kingTrends.Where(t => t.IsPointType)) {
			int count = Game.User.AmountOfHavingFacility (kt.mstFacilityId);
			if (count > kt.amountMax)
				count = kt.amountMax;

			total += kt.point * count;
		}
		return total;
	}

	/// <summary>
	/// The same cap applies here: a rate of 0.05 with two owned facilities adds 0.1 to the total.
	/// </summary>
	public static float TotalRate (List<EvtKingTrend> kingTrends)
	{
		float total = 0;
		foreach (var kt in kingTrends.Where(t => t.IsRateType)) {
			int count = Game.User.AmountOfHavingFacility (kt.mstFacilityId);
			if (count > kt.amountMax)
				count = kt.amountMax;

			total += kt.rate * count;
		}
		return total;
	}
}

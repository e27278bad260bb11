/*
 * Holds a login bonus event with its reward list and inclusive active window, kept in
 * Game.Evt.loginBonus.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class EvtLoginBonus
{
	public int id;
	public GameTime startAt;
	public GameTime endAt;
	public List<EvtLoginBonusReward> evtLoginBonusRewards;
	public string name;

	public EvtLoginBonus ()
	{

	}

	public static bool Exist { get { return Game.Evt.loginBonus != null; } }
	public static EvtLoginBonus Current { get { return Game.Evt.loginBonus; } }

	public bool IsActive {
		get {
			var now = GameTime.Now;
			return startAt <= now && now <= endAt;
		}
	}

	/// <summary>
	/// Sorts the stored list in place by DayNumber on every access, so other holders of the list
	/// see the new order as well.
	/// </summary>
	public List<EvtLoginBonusReward> EvtLoginBonusRewards {
		get {
			evtLoginBonusRewards.Sort ((a, b) => {
				return a.DayNumber.CompareTo (b.DayNumber);
			});
			return evtLoginBonusRewards;
		}
	}

	/// <summary>
	/// Counts the rewards rather than reading the highest day number.
	/// </summary>
	public int MaxDay { get { return evtLoginBonusRewards.Count; } }
}

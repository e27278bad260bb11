/*
 * Holds the business event settings: time windows, reward and request lists, facility-based
 * bonuses, and a table of second thresholds that maps remaining time to a progress state. The
 * current event lives in Game.Evt.business. Exist, Current, CheckStateByTime and
 * EvtBusinessRequest.FindById all read it there, so the static helpers need that event to be
 * loaded.
 */
using UnityEngine;
using System.Collections.Generic;
using UniRx;

public class EvtBusiness
{
	public GameTime startAt;
	public GameTime endAt;
	public GameTime displayUntil;
	public string bannerPath;
	public string webUrl;
	public int dailyBusinessStartCount;
	public EvtBusiness.Setting setting;
	public List<EvtBusinessReward> rewards;
	public List<EvtBusiness.EvtBusinessRequest> requests;
	public List<EvtKingTrend> kingTrends;

	public EvtBusiness ()
	{
	}

	public static bool Exist { get { return Game.Evt.business != null; } }
	public static EvtBusiness Current { get { return Game.Evt.business; } }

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

	/// <summary>
	/// Uses the same formula as the balloon event: flat facility points plus the point scaled by
	/// the summed rate, truncated toward zero.
	/// </summary>
	public int GetTotalKingTrend (int point)
	{
		return EvtKingTrend.TotalPoint (kingTrends) + (int)(point * EvtKingTrend.TotalRate (kingTrends));
	}

	/// <summary>
	/// Returns true as soon as one completed reward's id is missing from receivedRewardIds. Ranking
	/// and FriendSupportRanking rewards never count as completed.
	/// </summary>
	public bool ExistNotRecievedReward (BusinessRewardModel.CurrentState cs)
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

	/// <summary>
	/// Tests the thresholds from Swift upward, so they are expected to rise in that order. With
	/// swift 60, fine 300, normal 600 and trouble 1200, a remainTime of 450 gives Normal and 1500
	/// gives DeathMarch. The deathMarch value is not read here.
	/// </summary>
	public static Setting.State CheckStateByTime (int remainTime)
	{
		var secondByState = Game.Evt.business.setting.secondByState;
		if (remainTime < secondByState.swift) {
			return Setting.State.Swift;
		} else if (remainTime < secondByState.fine) {
			return Setting.State.Fine;
		} else if (remainTime < secondByState.normal) {
			return Setting.State.Normal;
		} else if (remainTime < secondByState.trouble) {
			return Setting.State.Trouble;
		}
		return Setting.State.DeathMarch;
	}

	public struct Setting
	{
		public enum State
		{
			DeathMarch,
			Trouble,
			Normal,
			Fine,
			Swift,
		}

		public StateSecond secondByState;

		public struct StateSecond
		{
			public int deathMarch;
			public int trouble;
			public int normal;
			public int fine;
			public int swift;
		}

		public int moneyForActivate;
		public int crystalForActivate;
		public int crystalForOb;
		public int pollingInterval;
	}

	public struct EvtBusinessRequest
	{
		public int id;
		public string name;
		public string description;
		public List<EvtBusinessRequest.Condition> conditions;

		/// <summary>
		/// Requests are structs, so when no id matches, Find returns a default request with id 0
		/// and null fields instead of null.
		/// </summary>
		public static EvtBusiness.EvtBusinessRequest FindById (int id)
		{
			return Game.Evt.business.requests.Find (r=>r.id == id);
		}

		public struct Condition
		{
			public enum Requirement
			{
				Age,
				Gender,
				Vitality,
				Charm,
				Intelligence,
				Personality,
				Farming,
				Smithing,
				Fishing,
				Cooking,
				Hunting,
				Tailoring,
				Mining,
				Marry,
				Talking,
				Voyaging,
			}

			public enum Sign
			{
				Upper,
				Lower,
			}

			public Requirement requirement;
			public Sign sign;
			public int value;
			public int star;

			public bool IsUpper { get { return sign == Sign.Upper; } }
		}
	}
}

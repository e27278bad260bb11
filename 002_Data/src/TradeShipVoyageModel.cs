/*
 * Wraps one trade ship voyage record and works out its timing, route progress, resource totals and
 * retire state from the voyage's event list. Update replaces the record, looks up the cities and
 * route from master data, rebuilds the event models and refreshes the IsRetiring reactive
 * property. The constructor calls Update, so the reactive property must already exist by then. The
 * arrival estimate and the money, fuel and durability totals count only events that have ended.
 * The flag saying the auto-retire notice was read is kept in TradeVoyageStorage under the voyage
 * id.
 */
using UniRx;
using UniLinq;
using System.Collections.Generic;
using Model;

public class TradeShipVoyageModel
{
	public List<TradeShipVoyageEventModel> VoyageEvents { get { return voyageEvents; } }
	public TradeShipVoyageRewardModel Reward { get; private set; }

	public int Id { get { return data.id; } }
	public Model.MstCity FromCity { get; private set; }
	public Model.MstCity ToCity { get; private set; }
	public Model.MstOceanRoute MstOceanRoute { get; private set; }
	public int StartedFuel { get { return data.startedFuel; } }
	public int StartedDurability { get { return data.startedDurability; } }
	public int StartedMoney { get { return data.startedMoney; } }
	public int CaptainAvatarId { get { return data.captainAvatarId; } }
	public GameTime StartedAt { get { return data.startedAt; } }
	public GameTime ArrivalAt { get { return data.arrivalAt; } }
	/// <summary>
	/// Each ended event pushes arrival back by its duration. For example, a stored estimate of
	/// 12:00 with two ended 10-minute events gives 12:20.
	/// </summary>
	public GameTime EstimatedArrivalAt { get { return data.estimatedArrivalAt + TotalEndedVoyageEventDuration; } }
	public System.TimeSpan RemainedTime { get { return EstimatedArrivalAt - GameTime.Now; } }
	public int RemainedTimeSeconds { get { return (int)RemainedTime.TotalSeconds; } }
	public bool IsStarted { get { return StartedAt < GameTime.Now; } }
	public bool IsArrival { get { return ArrivalAt < GameTime.Now; } }
	public bool IsCompleted
	{
		get
		{
			// Counts as completed as soon as any event of the Complete category has started.
			var hasComplete = VoyageEvents.Where(e => e.category == VoyageEventCategory.Complete).Where(e => e.IsStarted).Any();
			return hasComplete;
		}
	}
	public bool IsRewardReceived { get { return data.isRewardReceived; } }

	public IReadOnlyReactiveProperty<bool> IsRetiring { get { return reactiveIsRetiring; } }

	private bool isRetiring
	{
		// True only while the encountering event is a retire event that has not ended yet.
		get { return CurrentEvent != null && !CurrentEvent.IsEnded && CurrentEvent.IsRetire; }
	}
	public bool IsRetiredComplete
	{
		get
		{
			// Needs an AutoRetireing event in the list, started or not, as well as a started
			// Complete event.
			var isRetiring = VoyageEvents.Any(e => e.category == VoyageEventCategory.AutoRetireing);
			return IsCompleted && isRetiring;
		}
	}
	public bool IsAutoRetired
	{
		get
		{
			var retireEvent = VoyageEvents.FindLast(e => e.IsRetire && e.IsStarted);
			// An auto retire means a started retire event plus a started broken-ship or
			// out-of-fuel setback that the user did not choose.
			var encounterBreakSetback = VoyageEvents.FindLast(e => (e.IsBrokenShip || e.IsOutOfFuel) && e.IsStarted && !e.IsUserSelected);
			return (retireEvent != null) && (encounterBreakSetback != null);
		}
	}

	public bool IsReadAutoRetire
	{
		get
		{
			// FindOrCreate means that just reading this flag can create a storage entry for the
			// voyage.
			return TradeVoyageStorage.FindOrCreate(Id).isReadAutoRetire;
		}
	}

	Data.TradeShipVoyage data;
	List<TradeShipVoyageEventModel> voyageEvents = new List<TradeShipVoyageEventModel>();
	ReactiveProperty<bool> reactiveIsRetiring;

	public static TradeShipVoyageModel Default
	{
		get
		{
			// Builds a voyage with no events, marked as rewarded, that heads to city 1 from the
			// far end of the first route touching that city.
			var home = Game.Mst.Cities.FetchById(1);
			var route = Game.Mst.OceanRoutes.Find(r => r.FromMstCity == home || r.ToMstCity == home);
			var data = new Data.TradeShipVoyage()
			{
				fromMstCityId = route.OppositeCity(home).Id,
				toMstCityId = home.Id,
				isRewardReceived = true,
				voyageEvents = new List<Data.TradeShipVoyageEvent>(),
			};
			return new TradeShipVoyageModel(data);
		}
	}

	public TradeShipVoyageModel(Data.TradeShipVoyage data)
	{
		// Must come before Update, because Update writes its Value through UpdateRetiring.
		reactiveIsRetiring = new ReactiveProperty<bool>();
		Update(data);
	}

	public void Update(Data.TradeShipVoyage data)
	{
		this.data = data;

		FromCity = Game.Mst.Cities.FetchById(data.fromMstCityId);
		ToCity = Game.Mst.Cities.FetchById(data.toMstCityId);
		// Matches only the From→To direction, so a route stored the other way round gives null.
		MstOceanRoute = Game.Mst.OceanRoutes.Find(o => o.FromMstCity == FromCity && o.ToMstCity == ToCity);
		voyageEvents.Clear();
		// Clears and refills the same list instance, so a list a caller got from VoyageEvents sees
		// the new events.
		voyageEvents.AddRange(data.voyageEvents.Select(d => new TradeShipVoyageEventModel(d)).ToList());

		UpdateRetiring();
	}

	public void UpdateRetiring()
	{
		// Recomputes from the current event. Callers can use it to refresh the reactive value
		// without passing new data.
		reactiveIsRetiring.Value = isRetiring;
	}

	public void UpdateRewardReceive(Data.TradeShipVoyageReward data)
	{
		// Changes the held record directly, so IsRewardReceived is true at once with no server
		// refresh.
		this.data.isRewardReceived = true;
		Reward = new TradeShipVoyageRewardModel(data);
	}

	public void ReadAutoRetire()
	{
		var storage = TradeVoyageStorage.FindOrCreate(Id);
		storage.ReadAutoRetire();
		storage.Save();
	}

	public void DeleteVoyageStorage()
	{
		if (TradeVoyageRecord.FindByVoyageId(this.Id) != null)
		{
			// The storage Clear call takes no id. It only runs when a record exists for this
			// voyage.
			TradeVoyageStorage.Clear();
		}
	}

	// -----------------
	// 航海詳細
	// -----------------

	// 航海イベント消費時間累計
	private System.TimeSpan TotalEndedVoyageEventDuration
	{
		// Adds up the durations as long ticks, then turns the sum back into one TimeSpan.
		get { return new System.TimeSpan(EndedVoyageEvents.Sum(e => e.TotalDuration.Ticks)); }
	}
	// idのイベント消費時間累計
	private System.TimeSpan TotalEndedUntilEventDuration(int eventId)
	{
		return new System.TimeSpan(EndedUntilEvents(eventId).Sum(e => e.TotalDuration.Ticks));
	}

	// 終了した航海イベント
	private IEnumerable<TradeShipVoyageEventModel> EndedVoyageEvents { get { return voyageEvents.Where(v => v.IsEnded); } }
	// idのイベント終了までのイベント列
	private List<TradeShipVoyageEventModel> EndedUntilEvents(int eventId)
	{
		// Takes events in list order up to and including the one with eventId, whether they have
		// ended or not. With ids 3, 5, 8 and eventId 5 it gives 3 and 5. If no id matches, it
		// gives every event.
		List<TradeShipVoyageEventModel> endedEvents = new List<TradeShipVoyageEventModel>();
		foreach (var e in voyageEvents)
		{
			endedEvents.Add(e);
			if (e.Id == eventId)
				break;
		}
		return endedEvents;
	}

	// 到着済み and 未遭遇
	public bool IsNotEncountEvent { get { return EndedVoyageEvents.Count() == 0; } }
	// 到着済み and 遭遇後
	public bool IsEndedAllEvents { get { return EndedVoyageEvents.Count() == VoyageEvents.Count; } }

	/// 取得・損失
	public int TotalMoneyDiff { get { return EndedVoyageEvents.Sum(ve => ve.Diff.Money); } }
	/// <summary>
	/// Money change up to and including the given event, using the same event range as the fuel and
	/// durability versions.
	/// </summary>
	public int TotalMoneyDiffUntilEvent(int eventId) { return EndedUntilEvents(eventId).Sum(ve => ve.Diff.Money); }
	public int TotalFuelDiff { get { return EndedVoyageEvents.Sum(ve => ve.Diff.Fuel); } }
	public int TotalFuelDiffUntilEvent(int eventId) { return EndedUntilEvents(eventId).Sum(ve => ve.Diff.Fuel); }
	public int TotalDurabilityDiff { get { return EndedVoyageEvents.Sum(ve => ve.Diff.Durability); } }
	public int TotalDurabilityDiffUntilEvent(int eventId) { return EndedUntilEvents(eventId).Sum(ve => ve.Diff.Durability); }
	public List<int> LostContainerIds { get { return EndedVoyageEvents.SelectMany(ve => ve.LostContainerIds).ToList(); } }

	/// 遭遇イベント
	public bool IsEncounteringEvent
	{
		get { return voyageEvents.Any(e => e.IsEncountering); }
	}
	public TradeShipVoyageEventModel CurrentEvent
	{
		// When several events are encountering, this takes the first in list order.
		get { return voyageEvents.Find(e => e.IsEncountering); }
	}
	public List<TradeShipVoyageEventModel> EncountingEvents
	{
		get { return voyageEvents.FindAll(e => e.IsEncountering); }
	}
	public TradeShipVoyageEventModel NextEvent
	{
		get
		{
			// Picks the event with the smallest RemainedStartTime among those not ended. Because
			// the comparison is strict, a tie keeps the earlier event. The result is null when
			// every event has ended.
			TradeShipVoyageEventModel nextEvent = null;
			foreach (var e in voyageEvents)
			{
				if (e.IsEnded) continue;
				if (nextEvent == null)
				{
					nextEvent = e; continue;
				}
				if (nextEvent.RemainedStartTime > e.RemainedStartTime)
				{
					nextEvent = e; continue;
				}
			}
			return nextEvent;
		}
	}
	public TradeShipVoyageEventModel SearchEvent(int eventId)
	{
		return voyageEvents.Find(e => e.Id == eventId);
	}

	/// グループイベント
	public List<TradeShipVoyageEventModel> SearchGroupEvent(int eventGroupId)
	{
		// IsGroupEvent is tested first, so EventGroupId.Value is only read on group events.
		return voyageEvents.FindAll(e => e.IsGroupEvent && e.EventGroupId.Value == eventGroupId);
	}
	public bool IsFirstGroupEvent(TradeShipVoyageEventModel voyageEvent)
	{
		// The first group member in list order is the "first" one. The event must belong to a
		// group that is present in the list.
		return SearchGroupEvent(voyageEvent.EventGroupId.Value)[0].Id == voyageEvent.Id;
	}

	/// 航路状況
	public float CurrentProgress
	{
		get
		{
			if (IsArrival)
			{
				return 1;
			}
			int total = MstOceanRoute.Distance;
			int elapsed;
			GameTime start;
			// The last started event in list order is the anchor for progress.
			var targetEvent = voyageEvents.FindLast(v => v.IsStarted);
			if(targetEvent == null)
			{
				// イベントがまだ発生していない
				start = data.startedAt;
				elapsed = 0;
			}
			else if (targetEvent.IsEnded)
			{
				// 終了イベントが存在する
				start = targetEvent.EndAt;
				// After an event ends, the ship goes on from that event's distance, measured from
				// its EndAt.
				elapsed = targetEvent.EventDistance;
			}
			else
			{
				// 現在進行中のイベントが存在する
				return (float)targetEvent.EventDistance / (float)total;
			}

			var diff = GameTime.Now - start;
			// Speed is per minute, so seconds × speed / 60. For example, 300 s at 60 per minute
			// from distance 0 gives 300, which is 0.3 of a 1000-long route.
			var current = elapsed + diff.TotalSeconds * data.startedSpeedPerMinute / 60;
			return (float)(current / total);
		}
	}

	public float ProgressAtEvent(int eventId)
	{
		var vioEvent = SearchEvent(eventId);
		// The event must exist in this voyage's list.
		return (float)vioEvent.EventDistance / (float)MstOceanRoute.Distance;
	}
}

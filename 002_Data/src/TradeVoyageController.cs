/*
 * Runs a trade ship's voyage on the client. Each voyage request is sent through
 * user.TradeShipVoyageAction behind a transparent UI lock, and on success the code rebuilds its
 * per-second timers and scheduled local notifications from the updated tradeShip.Voyage. While
 * voyaging there is one arrival timer, which completes the voyage, and one event timer for the
 * current stage of the current or next event. Each event timer fires once, then reloads the
 * observers, which picks the next stage. Initialize must run first, and most calls that change
 * state clear timers and notifications before the request and rebuild them afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniLinq;
using UniPromise;
using System;

public class TradeVoyageController
{
	/// <summary>
	/// Holds every timer subscription. Clear disposes them but leaves the container reusable, so
	/// the timers can be rebuilt many times.
	/// </summary>
	CompositeDisposable voyageTimerObservers;
	/// <summary>
	/// Set to tradeShip.Voyage.CurrentEvent each time the event timers are rebuilt, including when
	/// every event has ended.
	/// </summary>
	ReactiveProperty<TradeShipVoyageEventModel> currentEvent;
	Subject<TradeShipVoyageEventModel> eventStartSubject;
	Subject<TradeShipVoyageEventModel> eventDecideSubject;
	Subject<TradeShipVoyageEventModel> eventEndSubject;
	/// <summary>
	/// Emits when a request ends an event ahead of its timer (fuel, repair, retire, reduced wait),
	/// so listeners do not wait for the end timer.
	/// </summary>
	Subject<TradeShipVoyageEventModel> forceEventEndSubject;

	UserModel user;
	TradeShipModel tradeShip;

	public IReadOnlyReactiveProperty<TradeShipVoyageEventModel> CurrentEvent { get { return currentEvent; } }
	public IObservable<TradeShipVoyageEventModel> EventStart { get { return eventStartSubject.AsObservable(); } }
	public IObservable<TradeShipVoyageEventModel> EventDecide { get { return eventDecideSubject.AsObservable(); } }
	public IObservable<TradeShipVoyageEventModel> EventEnd { get { return eventEndSubject.AsObservable(); } }
	public IObservable<TradeShipVoyageEventModel> ForceEventEnd { get { return forceEventEndSubject.AsObservable(); } }

	#region Initialize
	/// <summary>
	/// Creates new subjects on every call, including calls through Reset, so subscribers to the
	/// previous streams must subscribe again.
	/// </summary>
	public void Initialize(UserModel user)
	{
		currentEvent = new ReactiveProperty<TradeShipVoyageEventModel>();
		eventStartSubject = new Subject<TradeShipVoyageEventModel>();
		eventDecideSubject = new Subject<TradeShipVoyageEventModel>();
		eventEndSubject = new Subject<TradeShipVoyageEventModel>();
		forceEventEndSubject = new Subject<TradeShipVoyageEventModel>();

		voyageTimerObservers = new CompositeDisposable();
		this.user = user;
		tradeShip = user.TradeShip;
		// Timer Observerの作成
		CreateVoyageObservers();
	}

	/// <summary>
	/// Clears timers and notifications with the previous tradeShip before Initialize replaces it.
	/// ClearNotification dereferences tradeShip, so Initialize must have run once before this.
	/// </summary>
	public void Reset(UserModel user)
	{
		ClearVoyageObservers();
		ClearNotification();

		Initialize(user);
	}
	#endregion

	#region Voyage API

	public Promise<Unit> Voyage()
	{
		// Characters
		AvatarManager.Avatars.Controllers
			.Where(c => (c.ModelData.IsVoyaging && !c.IsEnteredTradeShip()))
			.ToList()
			.ForEach(c => c.ForceEnterToTradeShip());

		Promise<Unit> promise = user.TradeShipVoyageAction.VoyageToCity()
			.WithLock(UIManager.LockType.Transparent)
			.Done(_ => {
			// Runs after the server starts the voyage, so tradeShip.IsVoyaging is expected to pass
			// the guard in CreateVoyageObservers.
			CreateVoyageObservers();
		})
			.Done(_ => SetNotification())
			.AddTo(TradeManager.Instance);
		return promise;
	}

	/// <summary>
	/// Reached from the arrival timer's completion. On success it posts the Arrived message,
	/// deletes stored voyage data, stops timers, cancels notifications and plays the arrival sound.
	/// </summary>
	void VoyageComplete()
	{
		Promise<Unit> promise = user.TradeShipAction.VoyageComplete()
			.Done(_ => {
			ClearVoyageAndNotify();
			ClearNotification();
			SingletonBehaviour<SoundManager>.Instance.PlaySound("se_etc_ship_arrival");
		})
			.AddTo(TradeManager.Instance);
	}

	public Promise<List<TradeShipVoyageDiaryModel>> ReceiveDiaries()
	{
		Promise<List<TradeShipVoyageDiaryModel>> promise = user.TradeShipVoyageAction.ReceiveDiaries()
			.WithLock(UIManager.LockType.Transparent)
			.AddTo(TradeManager.Instance);
		return promise;
	}

	public Promise<List<TradeShipVoyageBattleHistoryModel>> ReceiveBattleHistories(int voyageEventId)
	{
		Promise<List<TradeShipVoyageBattleHistoryModel>> promise = user.TradeShipVoyageAction.ReceiveBattleHistories(voyageEventId)
			.WithLock(UIManager.LockType.Transparent)
			.AddTo(TradeManager.Instance);
		return promise;
	}

	public Promise<Unit> EventActionDecide(int voyageEventId, VoyageEventSelection selection)
	{
		// Timers are stopped first so a decide timer for the same event cannot fire against stale
		// state while the request is pending.
		ClearVoyageObservers();
		ClearNotification();

		Promise<Unit> promise = user.TradeShipVoyageAction.EventActionDecide(voyageEventId, selection)
			.WithLock(UIManager.LockType.Transparent)
			.Done(_ => {
			// The event is looked up by id after the server reply, so listeners get the updated
			// model.
			OnEventDecided(tradeShip.Voyage.SearchEvent(voyageEventId));
			ReloadVoyageObservers();
			SetNotification();
		})
			.Conflict(_ => {
			ReloadVoyageObservers();
		})
			.AddTo(TradeManager.Instance);
		return promise;
	}

	public Promise<Unit> RewardReceive()
	{
		Promise<Unit> promise = user.TradeShipVoyageAction.RewardReceive()
			.WithLock(UIManager.LockType.Transparent)
			.Done(_ => {
			// Counts one successful trade voyage toward achievements, keyed by the current city's
			// master id.
			IngameController.Instance.Achieve(Model.MstAchievement.Categories.TradeVoyageSuccess, 1, Game.User.TradeShip.CurrentCity.MstCity.Id);
		})
			.AddTo(TradeManager.Instance);

		return promise;
	}

	public Promise<Unit> ChargeFuelInVoyage(int voyageEventId, int coalAmount, int refinedCoalAmount, int crystalAmount)
	{
		ClearVoyageObservers();
		ClearNotification();

		Promise<Unit> promise = user.TradeShipVoyageAction.ChargeFuel(voyageEventId, coalAmount, refinedCoalAmount, crystalAmount)
			.WithLock(UIManager.LockType.Transparent)
			.Done(_ => forceEventEndSubject.OnNext(tradeShip.Voyage.SearchEvent(voyageEventId)))
			.Done(_ => ReloadVoyageObservers())
			.Done(_ => SetNotification())
			.AddTo(TradeManager.Instance);
		return promise;
	}

	public Promise<Unit> Repair(int voyageEventId, bool withCrystal)
	{
		ClearVoyageObservers();
		ClearNotification();

		Promise<Unit> promise = user.TradeShipVoyageAction.Repair(voyageEventId, withCrystal)
			.WithLock(UIManager.LockType.Transparent)
			.Done(_ => forceEventEndSubject.OnNext(tradeShip.Voyage.SearchEvent(voyageEventId)))
			.Done(_ => ReloadVoyageObservers())
			.Done(_ => SetNotification())
			.AddTo(TradeManager.Instance);
		return promise;
	}

	public Promise<Unit> Retire()
	{
		ClearVoyageObservers();
		ClearNotification();

		Promise<Unit> promise = user.TradeShipVoyageAction.Retire()
			.WithLock(UIManager.LockType.Transparent)
			.Done(_ => {
			ReloadVoyageObservers();
		})
			.Done(_ => SetNotification())
			.AddTo(TradeManager.Instance);
		return promise;
	}

	public Promise<Unit> RetireOnEvent(int voyageEventId)
	{
		ClearVoyageObservers();
		ClearNotification();

		Promise<Unit> promise = user.TradeShipVoyageAction.RetireFromEvent(voyageEventId)
			.WithLock(UIManager.LockType.Transparent)
			.Done(_ => forceEventEndSubject.OnNext(tradeShip.Voyage.SearchEvent(voyageEventId)))
			.Done(_ => ReloadVoyageObservers())
			.Done(_ => SetNotification())
			.AddTo(TradeManager.Instance);
		return promise;
	}

	public Promise<Unit> EncountNextHappening()
	{
		// Nothing is cleared before this request; the old timers stay active until the reload on
		// success.
		Promise<Unit> promise = user.TradeShipVoyageAction.EncountNextHappening()
			.WithLock(UIManager.LockType.Transparent)
			.Done(_ => {
			ReloadVoyageObservers();
		})
			.Done(_ => SetNotification())
			.AddTo(TradeManager.Instance);
		return promise;
	}

	public Promise<Unit> ReduceWaitingTime(int voyageEventId)
	{
		ClearVoyageObservers();
		ClearNotification();

		Promise<Unit> promise = user.TradeShipVoyageAction.ReduceWaitingTime(voyageEventId)
			.WithLock(UIManager.LockType.Transparent)
			.Done(_ => forceEventEndSubject.OnNext(tradeShip.Voyage.SearchEvent(voyageEventId)))
			.Done(_ => ReloadVoyageObservers())
			.Done(_ => SetNotification())
			.AddTo(TradeManager.Instance);
		return promise;
	}
	#endregion

	#region Timer Observer
	void CreateVoyageObservers()
	{
		// With no active voyage, no timers or notifications are created.
		if (!tradeShip.IsVoyaging)
			return;

		// Emits every second until ArrivalAt. Its completion, not an element, triggers arrival
		// handling.
		AlrezoObservable.EverySecondUntil(tradeShip.Voyage.ArrivalAt)
			.Subscribe(_ => OnVoyageUpdate(),
			 () => OnVoyageCompleted())
			.AddTo(voyageTimerObservers);

		CreateEventTimerObservers();
		// Notification
		SetNotification();
	}

	void CreateEventTimerObservers()
	{
		currentEvent.Value = tradeShip.Voyage.CurrentEvent;

		if (tradeShip.Voyage.IsEndedAllEvents)
			return;

		// Stage selection, for example: next event not yet encountered, start timer; encountering
		// but not waiting, decide timer; waiting, end timer.
		if (!tradeShip.Voyage.IsEncounteringEvent)
			CreateEventStartTimer(tradeShip.Voyage.NextEvent);
		else if (!tradeShip.Voyage.CurrentEvent.IsWaiting)
			CreateEventDecideTimer(tradeShip.Voyage.CurrentEvent);
		else
			CreateEventEndTimer(tradeShip.Voyage.CurrentEvent);
	}

	void CreateEventStartTimer(TradeShipVoyageEventModel voyageEvent)
	{
		Debug.Log("<color=orange>ハプニング発生までのタイマーを作成</color> : " + voyageEvent.EventName);
		// Polls the model each second. Take(1) completes right after the first match, and that
		// completion reloads observers to move to the next stage. Reaching ArrivalAt without a
		// match also completes the stream and reloads.
		AlrezoObservable.EverySecondUntil(tradeShip.Voyage.ArrivalAt)
			.Where(_ => voyageEvent.IsEncountering)
			.Take(1)
			.Subscribe(_ => OnEventStarted(voyageEvent),
			() => ReloadVoyageObservers())
			.AddTo(voyageTimerObservers);
	}

	void CreateEventDecideTimer(TradeShipVoyageEventModel voyageEvent)
	{
		// 船長判断までのタイマー
		Debug.Log("<color=orange>船長判断までのタイマーを作成</color>");
		AlrezoObservable.EverySecondUntil(tradeShip.Voyage.ArrivalAt)
			.Where(_ => voyageEvent.IsWaiting)
			.Take(1)
			.Subscribe(_ => { OnEventDecided(voyageEvent); tradeShip.Voyage.UpdateRetiring(); },
			() => ReloadVoyageObservers())
			.AddTo(voyageTimerObservers);
	}

	void CreateEventEndTimer(TradeShipVoyageEventModel voyageEvent)
	{
		Debug.Log("<color=orange>ハプニング終了までのタイマーを作成</color>");
		AlrezoObservable.EverySecondUntil(tradeShip.Voyage.ArrivalAt)
			.Where(_ => voyageEvent.IsEnded)
			.Take(1)
			.Subscribe(_ => OnEventEnded(voyageEvent),
			() => ReloadVoyageObservers())
			.AddTo(voyageTimerObservers);
	}

	void ClearVoyageObservers()
	{
		if (null != voyageTimerObservers)
			voyageTimerObservers.Clear();
	}

	/// <summary>
	/// Clearing before creating keeps at most one set of timers from this path.
	/// </summary>
	void ReloadVoyageObservers()
	{
		 ClearVoyageObservers();
		 CreateVoyageObservers();
	}
	#endregion

	#region Event
	public void ClearVoyageAndNotify()
	{
		ArrivedCity();
		tradeShip.Voyage.DeleteVoyageStorage();
		ClearVoyageObservers();
	}

	void ArrivedCity()
	{
		TradeManager.MessageNotifier.CreateMessage(TradeMessageType.Arrived);
	}

	void OnVoyageUpdate()
	{
	}

	void OnVoyageCompleted()
	{
		Debug.Log("<color=yellow>航海終了！お疲れさまです</color>");
		// 航海終了APIを叩く
		VoyageComplete();
	}

	void OnEventStarted(TradeShipVoyageEventModel voyageEvent)
	{
		// Broadcast happens for every event, but retire events get no in-game message.
		var log = string.Format("<color=red>ハプニング発生 : {0}</color>", voyageEvent.category.ToString());
		Debug.Log(log);
		eventStartSubject.OnNext(voyageEvent);

		if (voyageEvent.IsRetire)
			return;

		TradeManager.MessageNotifier.CreateMessage(TradeMessageType.Happening, voyageEvent);
	}

	void OnEventDecided(TradeShipVoyageEventModel voyageEvent)
	{
		var log = string.Format("<color=red>ハプニングの対応を選択しました</color> : isSelected={0}", voyageEvent.IsUserSelected);
		Debug.Log(log);
		eventDecideSubject.OnNext(voyageEvent);

		// A Captain message is posted only when the user made no choice and the event is not a
		// retire event.
		if (voyageEvent.IsUserSelected)
			return;
		if (voyageEvent.IsRetire)
			return;

		TradeManager.MessageNotifier.CreateMessage(TradeMessageType.Captain, voyageEvent);
	}

	void OnEventEnded(TradeShipVoyageEventModel voyageEvent)
	{
		Debug.Log("<color=red>ハプニング終了</color>");
		if (tradeShip.Voyage.IsEndedAllEvents)
			Debug.Log("<b><color=red>全ハプニング終了</color></b>");

		eventEndSubject.OnNext(voyageEvent);

		// Events the user chose open their result UI at once. Otherwise a SkipToAllRead message is
		// posted.
		if (voyageEvent.IsUserSelected)
			ForcedShowVoyageEventResult(voyageEvent);
		else
			TradeManager.MessageNotifier.CreateMessage(TradeMessageType.SkipToAllRead);
	}

	void ForcedShowVoyageEventResult(TradeShipVoyageEventModel voyageEvent)
	{
		var ui = new TradeVoyageEventUIPresenter();
		ui.Initialize(voyageEvent);
	}
	#endregion

	#region Notification
	void SetNotification()
	{
		foreach (var voyageEvent in this.tradeShip.Voyage.VoyageEvents)
		{
			// Only events that have not started yet get a notification. Each is scheduled
			// RemainedStartTime seconds ahead and keyed by the event Id.
			if (voyageEvent.IsEnded || voyageEvent.IsEncountering)
				continue;

			var message = string.Empty;

			// Broken-ship and out-of-fuel events use the VoyageImpossible setting and text. Other
			// events use VoyageEvent.
			if (voyageEvent.IsBrokenShip || voyageEvent.IsOutOfFuel)
			{
				if (!user.notification.Check(NotificationModel.Type.VoyageImpossible))
					continue;

				message = Localization.Get("Voyage.Impossible.Notification");
			}
			else
			{
				if (!user.notification.Check(NotificationModel.Type.VoyageEvent))
					continue;

				message = Localization.Get("Voyage.Happening.Notification");
			}

			// Skipped when the fire time falls in the silent period, measured in whole seconds
			// from now.
			if (NotificationModel.CheckSilentTime((int)voyageEvent.RemainedStartTime.TotalSeconds))
				continue;

			LocalNotificationManager.SetNotification(message, (int)voyageEvent.RemainedStartTime.TotalSeconds, voyageEvent.Id);
		}

		if (!user.notification.Check(NotificationModel.Type.VoyageArrival))
			return;

		// Example: arrival 3600 seconds from GameTime.Now schedules the notification 3600 seconds
		// ahead, unless that time is silent.
		if (NotificationModel.CheckSilentTime((int)(tradeShip.Voyage.ArrivalAt - GameTime.Now).TotalSeconds))
			return;

		var cityName = string.Empty;

		// If any event is a retire event, the message names the first master city, Cities[0],
		// instead of the destination.
		if (tradeShip.Voyage.VoyageEvents.Any(e => e.IsRetire))
			cityName = Game.Mst.Cities[0].Name;
		else
			cityName = tradeShip.Voyage.ToCity.Name;

		LocalNotificationManager.SetNotification(
			Localization.Format("Voyage.Complete.Notification", cityName),
			(int)(tradeShip.Voyage.ArrivalAt - GameTime.Now).TotalSeconds,
			tradeShip.Voyage.Id);
	}

	/// <summary>
	/// Cancels the ids SetNotification uses: each event not yet ended, plus the voyage Id for
	/// arrival.
	/// </summary>
	void ClearNotification()
	{
		foreach (var voyageEvent in this.tradeShip.Voyage.VoyageEvents)
		{
			if (voyageEvent.IsEnded)
				continue;

			LocalNotificationManager.CancelNotification(voyageEvent.Id);
		}

		LocalNotificationManager.CancelNotification(tradeShip.Voyage.Id);
	}
	#endregion

	/// <summary>
	/// Only stops timers; scheduled notifications are left in place.
	/// </summary>
	public void OnDestroy()
	{
		ClearVoyageObservers();
	}
}

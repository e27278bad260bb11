/*
 * Runs the chain of popups, sequences and tutorials shown after the home scene has loaded. Setup
 * starts four downloads at the same time through FirstNewsDownloader and stores their results in
 * fields that later steps read, so those downloads must have finished before Execute runs. Execute
 * does nothing during the tutorial and shows only the neighbor tutorials when away from home.
 * Otherwise it links each step with Then, so each step starts only after the previous promise
 * resolves. Most steps resolve a Deferred when a window disappears or a sequence finishes, or at
 * once when nothing applies, and each step sets progress so that FlowProgress reports the current
 * step.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniPromise;
using UniRx;
using UniPromise.UniRxBridge;

public class AfterLoadFlow : MonoBehaviour
{
	/// <summary>
	/// Values follow the order of the steps in Execute. Setup sets None, each step sets its own
	/// value on entry, and Done is set only when the whole home chain resolves. ShowAnnouncement
	/// sets no value, so progress stays None while the announcement runs.
	/// </summary>
	public enum Progress
	{
		None,
		LoginBonus,
		TimeSale,
		AssortmentSale,
		FirstCutin,
		Fiance,
		BringFriend,
		Party,
		NewlyTradeOceanRoutes,
		Sequence,
		Supplemental,
		TradeTutorial,
		PendingEvent,
		Done,
	}

	public Progress FlowProgress { get { return this.progress; } }

	/// <summary>
	/// PlayerPrefs key that holds 1 once the trade unlock tutorial has been started on this device;
	/// ShowTradeTutorial reads and writes it.
	/// </summary>
	const string tradeTutorialKey = "Beldatra/littlebigfamily/ShowedTradeTutorial";

	/// <summary>
	/// Returns the downloader's progress object for a loading display. The fields are filled as
	/// each download completes, not when this method returns.
	/// </summary>
	public IProgressive Setup()
	{
		var i = new FirstNewsDownloader(4);
		this.progress = Progress.None;

		// Concurrent server calls are forced only while these four downloads run, and the flag is
		// cleared once AllDone resolves; AddTo ties the combined promise to this component.
		ServerApi.ForceConcurrent = true;
		Promises.AllDone(
			i.Annoucements().Done(a => announcements = a).AsUnit(),
			i.FlushPoolingPoint().Done(p => poolingPoint = p).AsUnit(),
			i.FianceAvatars().Done(a => fianceAvatars = FianceAvatarModel.ToDictionary(a)).AsUnit(),
			i.NpcSpouseSchedules().Done(s => Game.User.NpcSpouseSchedules = s).AsUnit()).
		Done(_ => ServerApi.ForceConcurrent = false).
		AddTo(this);

		return i.Progress;
	}

	/// <summary>
	/// These fields are static, so they outlive this component. Each sale is announced once for
	/// each distinct start time.
	/// </summary>
	static Model.TimeSale lastCheckedTimeSale;
	static Model.AssortmentSale lastCheckedAssortmentSale;

	/// <summary>
	/// True when the current sale starts at the same time as the one last announced. For example,
	/// the same sale seen again after a reload is not announced again, but a new sale with a
	/// different startAt is.
	/// </summary>
	bool WasShowTimeSaleAnnounce { get { return lastCheckedTimeSale != null && lastCheckedTimeSale.startAt == Game.User.timeSale.startAt; } }
	bool WasShowAssortmentSaleAnnounce { get { return lastCheckedAssortmentSale != null && lastCheckedAssortmentSale.startAt == Game.User.assortmentSale.startAt; } }

	Progress progress;
	Model.PoolingPoint poolingPoint;
	List<AnnouncementModel> announcements;
	Dictionary<int, List<FianceAvatarModel>> fianceAvatars;

	public Promise<Unit> Execute()
	{
		// チュートリアル中は何もしない
		if (SingletonBehaviour<TutorialManager>.Instance.InTutorial)
		{
			return new ResolvedPromise<Unit>(Unit.Default);
		}

		// お邪魔時
		if (!SceneContext.IsHome)
		{
			// When visiting another home, only the neighbor tutorials run, and progress never
			// reaches Done.
			return ShowOtherHomeTutorial().AddTo(this);
		}

		// 通常時
		return
			ShowAnnouncement().
			Then(_ => ShowLoginBonus()).AddTo(this).
			Then(_ => ShowTimeSaleAnnounce()).AddTo(this).
			Then(_ => ShowAssortmentSaleAnnounce()).AddTo(this).
			Then(_ => ShowFirstCutin()).AddTo(this).
			Then(_ => ShowFiance()).AddTo(this).
			Then(_ => ShowBringFriend()).AddTo(this).
			Then(_ => ShowParty()).AddTo(this).
			Then(_ => ShowNewlyTradeShipOceanRoutes()).AddTo(this).
			Then(_ => WaitForEventToEnd()).AddTo(this).
			Then(_ => ShowSupplementalTutorial()).AddTo(this).
			Then(_ => ShowTradeTutorial()).AddTo(this).
			Then(_ => ShowPendingEvent()).AddTo(this).
			Done(_ => progress = Progress.Done);
	}

	Promise<Unit> ShowAnnouncement()
	{
		var deferred = new Deferred<Unit>();
		// Uses the announcement list filled by Setup; resolves when the window closes, or at once
		// when IsShowTime returns false.
		if (AnnouncementModel.IsShowTime(announcements))
		{
			var win = SingletonBehaviour<UIManager>.Instance.PresentUI<AnnouncementWindow>();
			win.Initialize(announcements);
			win.OnDisappeared = () => { deferred.Resolve(Unit.Default); };
		}
		else
		{
			deferred.Resolve(Unit.Default);
		}
		return deferred;
	}

	Promise<Unit> ShowLoginBonus()
	{
		this.progress = Progress.LoginBonus;

		var deferred = new Deferred<Unit>();

		if (Game.User.loginBonus.normalLoginBonusHistories.Count < 0 ||
			(Game.Opr.normalLoginBonus != null && Game.Opr.normalLoginBonus.rewards.Count <= 0))
		{
			deferred.Resolve(Unit.Default);
			return deferred;
		}

		// The normal bonus calendar takes priority and also counts one login day toward the
		// achievement. The special bonus calendar opens only after the normal bonus was received,
		// so at most one calendar appears per run.
		if (!Game.User.loginBonus.normalReceived)
		{
			var calendar = SingletonBehaviour<UIManager>.Instance.PresentUI<CalendarWindow>();
			calendar.Initialize(false, true);
			calendar.OnDisappeared = () => { deferred.Resolve(Unit.Default); };
			IngameController.Instance.Achieve(Model.MstAchievement.Categories.TotalLoginDay, 1);
		}
		else if (Game.Opr.specialLoginBonus != null &&
			Game.Opr.specialLoginBonus.IsActive &&
			!Game.User.loginBonus.specialReceived)
		{
			var calendar = SingletonBehaviour<UIManager>.Instance.PresentUI<CalendarWindow>();
			calendar.Initialize(true, true);
			calendar.OnDisappeared = () => { deferred.Resolve(Unit.Default); };
		}
		else
		{
			deferred.Resolve(Unit.Default);
		}

		return deferred;
	}

	Promise<Unit> ShowTimeSaleAnnounce()
	{
		this.progress = Progress.TimeSale;

		var deferred = new Deferred<Unit>();
		var sale = Game.User.timeSale;
		var stopTime = Game.Config.BuyStopTime;
		// Shown only before the configured buy stop time and for an active sale not yet announced.
		// lastCheckedTimeSale is set as soon as the window opens, so a later run skips this sale
		// however the window was closed.
		if (GameTime.Now < stopTime &&
			sale != null && sale.IsActive && !WasShowTimeSaleAnnounce)
		{
			var win = SingletonBehaviour<UIManager>.Instance.PresentUI<SaleAnnouncementWindow>("TimeSaleAnnouncementWindow");
			win.Initilize(SaleAnnouncementWindow.Type.TimeSale);
			win.OnDisappeared = () => deferred.Resolve(Unit.Default);
			lastCheckedTimeSale = sale;
		}
		else
		{
			deferred.Resolve(Unit.Default);
		}
		return deferred;
	}

	Promise<Unit> ShowAssortmentSaleAnnounce()
	{
		// Follows the same rules as ShowTimeSaleAnnounce, using the assortment sale and its own
		// last-checked field.
		this.progress = Progress.AssortmentSale;

		var deferred = new Deferred<Unit>();
		var sale = Game.User.assortmentSale;
		var stopTime = Game.Config.BuyStopTime;
		if (GameTime.Now < stopTime &&
			sale != null && sale.IsActive && !WasShowAssortmentSaleAnnounce)
		{
			var win = SingletonBehaviour<UIManager>.Instance.PresentUI<SaleAnnouncementWindow>("AssortmentSaleAnnouncementWindow");
			win.Initilize(SaleAnnouncementWindow.Type.AssortmentSale);
			win.OnDisappeared = () => deferred.Resolve(Unit.Default);
			lastCheckedAssortmentSale = sale;
		}
		else
		{
			deferred.Resolve(Unit.Default);
		}
		return deferred;
	}

	Promise<Unit> ShowFirstCutin()
	{
		this.progress = Progress.FirstCutin;

		var deferred = new Deferred<Unit>();
		StartCoroutine(FirstCutinFlow(deferred));
		return deferred;
	}

	/// <summary>
	/// Reads poolingPoint from Setup and applies pooled rank points, then pooled exp, then avatar
	/// events, then the university judgement. After each step it waits for SequenceManager to
	/// empty, so each group of sequences finishes before the next is queued. A point value of zero
	/// skips its step.
	/// </summary>
	IEnumerator FirstCutinFlow(Deferred<Unit> deferred)
	{
		if (poolingPoint.RankPoint != 0)
		{
			IngameController.Instance.AddRankPoint(poolingPoint.RankPoint, IngameController.Instance.IngameUIRoot.rankSliderTransform.position, IconLauncher.Type.Popup);
			// Polls once per frame by yielding null until the queue is empty.
			while (!SingletonBehaviour<SequenceManager>.Instance.Empty)
			{
				yield return null;
			}
		}

		if (poolingPoint.ExpPoint != 0)
		{
			IngameController.Instance.AddExp(poolingPoint.ExpPoint, IngameController.Instance.IngameUIRoot.expSliderTransform.position, IconLauncher.Type.Popup);
			while (!SingletonBehaviour<SequenceManager>.Instance.Empty)
			{
				yield return null;
			}
		}

		SingletonBehaviour<AvatarEventChecker>.Instance.CheckAllEvent(true, true);
		while (!SingletonBehaviour<SequenceManager>.Instance.Empty)
		{
			yield return null;
		}

		SequenceUniversityJudgement.CheckAndGenerate();
		while (!SingletonBehaviour<SequenceManager>.Instance.Empty)
		{
			yield return null;
		}

		deferred.Resolve(Unit.Default);
	}

	/// <summary>
	/// Consumes fianceAvatars recursively, removing one entry per call and reusing the same
	/// deferred, so the single promise resolves only when the dictionary is empty. Because the
	/// entries are removed, a second Execute on this instance shows no fiance windows.
	/// </summary>
	Promise<Unit> ShowFiance(Deferred<Unit> deferred = null)
	{
		this.progress = Progress.Fiance;

		deferred = deferred ?? new Deferred<Unit>();

		if (fianceAvatars.Count == 0)
		{
			deferred.Resolve(Unit.Default);
			return deferred;
		}

		KeyValuePair<int, List<FianceAvatarModel>> pair = fianceAvatars.First();
		fianceAvatars.Remove(pair.Key);

		AvatarModel avatar = Game.User.Avatars.FindByID(pair.Key);
		// Avatars that are missing, married or retired are skipped by recursing at once. For
		// example, with entries for avatars 3 and 5 where 3 is married, only the window for 5
		// appears.
		if (avatar == null || avatar.IsMarried || avatar.retired)
		{
			ShowFiance(deferred);
			return deferred;
		}
		var fianceWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<ButlerBringFriendWindow>();
		fianceWindow.Initialize(avatar, pair.Value);
		// Closing the window moves on to the next entry instead of resolving.
		fianceWindow.OnDisappeared = () => { ShowFiance(deferred); };
		return deferred;
	}

	/// <summary>
	/// Plays the city party sequence again after each one finishes, for as long as the current
	/// party still has a current avatar. Every round reuses the same deferred, which resolves once
	/// no avatar remains.
	/// </summary>
	Promise<Unit> ShowParty(Deferred<Unit> deferred = null)
	{
		this.progress = Progress.Party;

		deferred = deferred ?? new Deferred<Unit>();
		if (Game.User.TradeShip.CurrentCityParty == null ||
			!Game.User.TradeShip.CurrentCityParty.CurrentAvatarId.HasValue)
		{
			deferred.Resolve(Unit.Default);
			return deferred;
		}

		var seq = SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceCityParty>();
		seq.Initialize(null, false);
		seq.onSequenceFinish = () => { ShowParty(deferred); };
		SingletonBehaviour<SequenceManager>.Instance.StartSequence();
		return deferred;
	}

	Promise<Unit> ShowBringFriend(Deferred<Unit> deferred = null)
	{
		this.progress = Progress.BringFriend;

		deferred = deferred ?? new Deferred<Unit>();
		// Uses the same loop pattern with NpcSpouseSchedules from Setup. It plays a sequence for
		// the first schedule that has candidates, then checks again and ends only when Find
		// returns null.
		NpcSpouseScheduleModel schedule = Game.User.NpcSpouseSchedules.Find(s => s.HasCandidates);
		if (schedule == null)
		{
			deferred.Resolve(Unit.Default);
			return deferred;
		}

		var seq = SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceBringFriend>();
		seq.Initialize(schedule);
		seq.onSequenceFinish = () => { ShowBringFriend(deferred); };
		SingletonBehaviour<SequenceManager>.Instance.StartSequence();
		return deferred;
	}

	/// <summary>
	/// Waits until the sequence queue reports empty. ObserveEveryValueChanged emits the current
	/// value first, so this waits for the first true value it emits.
	/// </summary>
	Promise<Unit> WaitForEventToEnd()
	{
		this.progress = Progress.Sequence;

		return SingletonBehaviour<SequenceManager>.Instance.
			ObserveEveryValueChanged(m => m.Empty).
			Where(empty => empty).
			PromiseOnNext().
			AsUnit().
			AddTo(this);
	}

	Promise<Unit> ShowSupplementalTutorial()
	{
		this.progress = Progress.Supplemental;

		var deferred = new Deferred<Unit>();
		var supplemental = new List<SupplementalTutorialModel.Categories>();
		// Builds the list from rank thresholds: MaidAppeared uses its model constant and
		// University uses the configured required rank. TutorialManager shows them in order and
		// calls back when it is done.
		if (Game.User.Rank.Level >= SupplementalTutorialModel.SHOW_MAID_APPEARED_RANK)
		{
			supplemental.Add(SupplementalTutorialModel.Categories.MaidAppeared);
		}
		if (Game.User.Rank.Level >= Game.Config.University.requiredRank)
		{
			supplemental.Add(SupplementalTutorialModel.Categories.University);
		}

		SingletonBehaviour<TutorialManager>.Instance.ShowInOrderSupplementalTutorial(supplemental, () => deferred.Resolve(Unit.Default));
		return deferred;
	}

	Promise<Unit> ShowTradeTutorial()
	{
		this.progress = Progress.TradeTutorial;

		// ShouldShow is checked first, so the stored flag is written only when the tutorial would
		// actually show.
		if (!SequenceTradeUnlockTutorial.ShouldShow)
		{
			return new ResolvedPromise<Unit>(Unit.Default);
		}

		bool isShow = PlayerPrefs.GetInt(tradeTutorialKey, 0) == 1;
		if (isShow)
		{
			return new ResolvedPromise<Unit>(Unit.Default);
		}
		// The flag is saved before the sequence starts, so the tutorial does not repeat on this
		// device even if the sequence is interrupted.
		PlayerPrefs.SetInt(tradeTutorialKey, 1);
		PlayerPrefs.Save();

		var deferred = new Deferred<Unit>();
		var seq = SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceTradeUnlockTutorial>();
		seq.onSequenceFinish = () => deferred.Resolve(Unit.Default);
		SingletonBehaviour<SequenceManager>.Instance.StartSequence();
		return deferred;
	}

	Promise<Unit> ShowPendingEvent()
	{
		this.progress = Progress.PendingEvent;

		return ParadeManager.ShowPendingEvent();
	}

	Promise<Unit> ShowOtherHomeTutorial()
	{
		// Watchers skip the neighbor tutorials. Otherwise GotoNeighbor is inserted first, and its
		// completion callback inserts NeighborTreeChopDown only when the user level reaches its
		// constant. The promise resolves after the last tutorial shown.
		if (SceneContext.IsWatcher)
		{
			return new ResolvedPromise<Unit>(Unit.Default);
		}

		var deferred = new Deferred<Unit>();
		SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.GotoNeighbor, () =>
		{
			if (Game.User.Level >= SupplementalTutorialModel.SHOW_NEIGHBOR_TREE_CHOP_DOWN_LEVEL)
			{
				SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.NeighborTreeChopDown, () => deferred.Resolve(Unit.Default), true);
			}
			else
			{
				deferred.Resolve(Unit.Default);
			}
		}, true);
		return deferred;
	}

	Promise<Unit> ShowNewlyTradeShipOceanRoutes()
	{
		this.progress = Progress.NewlyTradeOceanRoutes;

		// Runs only after the trade ship tutorial is done and when newly added cities exist. The
		// activated cities are then passed to the route coroutine.
		if (!Game.User.TradeShip.Tutorial.IsDone)
		{
			return new ResolvedPromise<Unit>(Unit.Default);
		}

		if (!Game.User.TradeShip.IsExistsNewlyCities)
		{
			return new ResolvedPromise<Unit>(Unit.Default);
		}

		var deferred = new Deferred<Unit>();
		TradeManager.CityController.ActivateNewlyCityies().
			Done(cities => StartCoroutine(EventActivateOceanRouteFlow(deferred, cities))).
			AddTo(this);

		return deferred;
	}

	/// <summary>
	/// Queues one ocean route sequence for each city, using the first newly added route from that
	/// city's master data. It starts them together and polls until the queue is empty; a null or
	/// empty array resolves at once.
	/// </summary>
	IEnumerator EventActivateOceanRouteFlow(Deferred<Unit> deferred, TradeShipCityModel[] cities)
	{
		if (cities != null && cities.Length > 0)
		{
			var oceans = cities.Select(c => Model.MstCityFriendshipActivation.GetNewlyAddOceanRoutes(c.MstCity).First());
			foreach (Model.MstOceanRoute ocean in oceans)
			{
				SequenceTradeActivateOceanRoute sequence = SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceTradeActivateOceanRoute>();
				sequence.SetParameters(ocean);
			}
			SingletonBehaviour<SequenceManager>.Instance.StartSequence();

			while (!SingletonBehaviour<SequenceManager>.Instance.Empty)
			{
				yield return null;
			}
		}

		deferred.Resolve(Unit.Default);
	}
}

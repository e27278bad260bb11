/*
 * Runs a timed parade event on the farm scene. Initialize, or ResumeObserve later, stores the
 * bundle and builds the knight, troops, member and participation controllers from it, using a home
 * path or a neighbor path. Home setup may set one of three pending flags instead of acting right
 * away, and ShowPendingEvent later clears one flag and runs its step. A parade moves through
 * start, cheering, the noble result, and then either the next noble's entry or the finish. When
 * time runs out, FailParade feeds the same result path. Subscriptions live in two disposables, so
 * SuspendObserve can tear everything down and reset the flags before ResumeObserve rebuilds.
 */
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using UniPromise;
using System.Collections.Generic;

public class ParadeManager : MonoBehaviour
{
	public const string BGMPath = "Sounds/BGM/KING_PARADE";

	[SerializeField]
	private ParadeNobleWordsData nobleWordsData;

	/// <summary>
	/// Set in Initialize after the visibility check. Most other members read it without a null
	/// check, so they rely on that having happened.
	/// </summary>
	private ParadeBundleModel bundle;
	private ParadeMembersController membersController;
	/// <summary>
	/// Holds one controller per participation, matched by reference in UpdateParticipations. Each
	/// controller removes itself through the callback given there.
	/// </summary>
	private List<ParadeParticipationController> participationControllers = new List<ParadeParticipationController>();
	private ParadeTroopsHandler troopsHandler;
	private ParadeKnightControl knight;

	/// <summary>
	/// Groups the bundle polling and the avatar hooks so EndEvent or SuspendObserve can stop them
	/// together. The event-end watcher is tied only to this component, not to this group.
	/// </summary>
	private CompositeDisposable eventEndDisposable;
	/// <summary>
	/// Holds the one-shot watcher that calls FailParade. ObserveParadeEnd replaces it, and
	/// FinishParade and SuspendObserve dispose it.
	/// </summary>
	private System.IDisposable paradeEndDisposalble;

	/// <summary>
	/// These flags are set during home setup for a step that must wait. ShowPendingEventInternal
	/// clears and runs one of them per call, and SuspendObserve resets all three.
	/// </summary>
	private bool pendingEntryKnight;
	private bool pendingCheeringResult;
	private bool pendingParadeFailResult;

	#region Properties
	public static ParadeManager Instance { get; private set; }
	public ParadeNobleWordsData NobleWordsData { get { return nobleWordsData; } }
	/// <summary>
	/// Rebuilds the controller whenever bundle.Parade differs from the parade it was built with, so
	/// a new parade never reuses the old parade's controller.
	/// </summary>
	private ParadeMembersController MembersController { get { if (membersController == null || membersController.Parade != bundle.Parade)
			{
				membersController = new ParadeMembersController(bundle.Parade);
			}	return membersController; } }
	public int MembersCount { get { return MembersController.MembersCount; } }
	public bool IsTroopsArrived { get { return troopsHandler != null && troopsHandler.IsWaiting; } }
	/// <summary>
	/// Returns false while troops wait at their arrival point, once the parade is finished, or
	/// while the current time lies between endAt and displayUntil, both ends included. Otherwise it
	/// returns true, even when bundle is null.
	/// </summary>
	public bool IsMarching { get { if (IsTroopsArrived)
				return false;
			if (bundle != null && bundle.Parade != null && bundle.Parade.IsFinished)
				return false;
			if (EvtParade.Current.endAt <= GameTime.Now && GameTime.Now <= EvtParade.Current.displayUntil)
				return false;	
			return true; } }
	#endregion

	#region Event
	private void Awake()
	{
		// Static helpers such as ShowPendingEvent and SuspendObserve do nothing until this runs.
		ParadeManager.Instance = this;
		SingletonBehaviour<AvatarManager>.Instance.SetupParade();
	}

	private void OnDestroy()
	{
		if (SingletonBehaviour<AvatarManager>.Exist)
		{
			SingletonBehaviour<AvatarManager>.Instance.DestroyParade();
		}
	}
	#endregion

	public static Promise<Unit> ShowPendingEvent()
	{
		// With no instance, callers get an already resolved promise and can chain on it without a
		// check.
		if (ParadeManager.Instance != null)
		{
			return ParadeManager.Instance.ShowPendingEventInternal();
		}
		return new ResolvedPromise<Unit>(Unit.Default);
	}

	private Promise<Unit> ShowPendingEventInternal()
	{
		// Handles at most one flag per call, in order: entry knight, cheering result, fail result.
		// Any flag left set waits for the next call.
		if (pendingEntryKnight)
		{
			pendingEntryKnight = false;
			return CreateFirstParadeAndEntryKnight();
		}
		else if (pendingCheeringResult)
		{
			pendingCheeringResult = false;
			return ShowNobleResult();
		}
		else if (pendingParadeFailResult)
		{
			// Last Parade's fail result is not showed yet
			pendingParadeFailResult = false;
			return FailParade();
		}
		return new ResolvedPromise<Unit>(Unit.Default);
	}

	#region Parade Process
	public void Initialize(ParadeBundleModel bundle, bool isHome)
	{
		// When the event is not visible, even the bundle is left unset and the parade objects stay
		// disabled.
		if (!EvtParade.Current.IsVisible)
			return;

		this.bundle = bundle;
		FarmRoot.FixedObjects.Parade.Enable();

		if (isHome)
			InitializeForHome();
		else
			InitializeForNeighbor();
	}

	private void InitializeForHome()
	{
		// With no first parade yet, the home scene only records a pending knight entry, and only
		// while the event is active. A visible but inactive event leaves no knight.
		if (!bundle.IsFirstParadeCreated)
		{
			if (EvtParade.Current.IsActive) pendingEntryKnight = true;
			return;
		}

		PutKnight();
		UpdateParticipations(true);
		if (EvtParade.Current.IsActive)
		{
			ActivateParade();
			UpdateSummaryPanel();
			ObserveParadeEvent();
		}
		else
			knight.ActivateTalk();
		
		// Covers a parade that started but ran out of time without finishing. Its fail result is
		// deferred to ShowPendingEvent. This check runs whether or not the event is active.
		if (bundle.Parade.IsStarted && !bundle.Parade.IsFinished && bundle.Parade.IsEnded)
			pendingParadeFailResult = true;
	}

	private void InitializeForNeighbor()
	{
		if (!bundle.IsFirstParadeCreated)
		{
			return;
		}

		PutKnight();
		UpdateParticipations(true);
		// Hides the reward icon, since participation rewards are collected only on the home farm.
		FarmRoot.FixedObjects.Parade.FootStool.ParticipationRewardIconPos.SetActive(false);
		// Troops appear on a neighbor's farm only while that parade is still running.
		if (!bundle.Parade.IsFinished && !bundle.Parade.IsEnded)
		{
			UpdateMembers();
			PutTroops(bundle.Parade.CurrentNoble);
		}
	}

	private void ActivateParade()
	{
		if(bundle.Parade.IsFinished || bundle.Parade.IsEnded) return;
		UpdateMembers();

		// A started parade whose noble cheer had begun goes to its result through the pending
		// flag. Otherwise the troops are placed again. Both cases watch for the time limit.
		if(bundle.Parade.IsStarted)
		{
			if(bundle.Parade.IsNobleCheerStarted)
				pendingCheeringResult = true;
			else
				PutTroops(bundle.Parade.CurrentNoble);
			ObserveParadeEnd();
		}
		else
		{
			knight.ActivateTalk();
			PutTroops(bundle.Parade.CurrentNoble);
		}
	}

	private void ObserveParadeEvent()
	{
		eventEndDisposable = new CompositeDisposable();

		// Checks once per second but refreshes only in normal game state and after the setting's
		// interval has passed. For example, with an interval of 30 and LastUpdatedAt at 12:00:00,
		// the first refresh happens on a tick after 12:00:30.
		var pollingInterval = System.TimeSpan.FromSeconds((double)EvtParade.Current.setting.pollingInterval);
		Observable.Interval(System.TimeSpan.FromSeconds(1.0))
			.Where(_ => IngameController.Instance.IsNormalState && bundle.LastUpdatedAt + pollingInterval < GameTime.Now)
			.Subscribe(_ => UpdateBundle())
			.AddTo(this)
			.AddTo(eventEndDisposable);

		// Check avatar in Team
		SingletonBehaviour<AvatarManager>.Instance.OnDeleteObservable
			.Subscribe(OnAvatarDeleted).AddTo(this).AddTo(eventEndDisposable);
		SingletonBehaviour<AvatarManager>.Instance.OnCreateObservable
			.Subscribe(OnAvatarCreated).AddTo(this).AddTo(eventEndDisposable);

		// Check event End
		Observable.Interval(System.TimeSpan.FromSeconds(1.0))
			.Where(_ => !EvtParade.Current.IsActive).First()
			.Subscribe(_ => EndEvent()).AddTo(this);
	}

	private void ObserveParadeEnd()
	{
		// Last observeParadeEnd is still playing
		if (paradeEndDisposalble != null)
		{
			paradeEndDisposalble.Dispose();
		}

		// Check parade End
		paradeEndDisposalble = Observable.Interval(System.TimeSpan.FromSeconds(1.0))
			.Where(_ => IngameController.Instance.IsNormalState)
			.Where(_ => bundle.Parade.IsEnded).First()
			.Subscribe(_ => FailParade())
			.AddTo(this);
	}

	public Promise<bool> UpdateBundle()
	{
		// DiffUpdate resolves true when the server data changed. Only then are members and
		// participations refreshed.
		return bundle.DiffUpdate().Done(
			(diff) => {
			if (diff)
			{
				UpdateMembers();
				UpdateParticipations();
			}
		}).AddTo(this);
	}

	private void EndEvent()
	{
		Debug.Log("Parade Event End");
		// Stops polling and the avatar hooks. A started parade keeps its own end watcher and
		// finishes through FailParade or the result flow.
		eventEndDisposable.Dispose();
		UpdateParticipations();
		knight.ActivateTalk();

		// A parade that never started is dismantled: troops leave, members are released, and the
		// panel is refreshed.
		if (!bundle.Parade.IsStarted)
		{
			if (troopsHandler != null)
			{
				troopsHandler.Exit(()=>{}, ()=>{}, false);
			}
			bundle.Parade.ReleaseAllMembers();
			UpdateMembers();
			UpdateSummaryPanel();
		}
	}
	#endregion

	#region Parade Contents
	private void PutKnight()
	{
		// Places the knight at Vector3.zero from a dummy model. Its extra tap trigger opens the
		// menu or collects rewards through OnKnightTap.
		knight = AvatarManager.ParadeAvatars.GenerateControl<ParadeKnightControl>(DummyAvatarModelFactory.Knight(), Vector3.zero);
		knight.PutToStage();
		knight.extraTapTrigger = OnKnightTap;
	}

	private void GenerateTroops(ParadeNobleModel noble)
	{
		// A noble of type None carries no delivery request, so tapping its troops behaves like
		// tapping the knight.
		if(noble.NobleType != ParadeNobleType.None)
			troopsHandler = new ParadeTroopsHandler(noble, OnNobleTap);
		else
			troopsHandler = new ParadeTroopsHandler(noble, OnKnightTap);
	}

	private void PutTroops(ParadeNobleModel noble)
	{
		GenerateTroops(noble);
		// Places troops immediately. EnterTroops builds the same handler but plays the entry
		// animation and returns its promise.
		troopsHandler.Put();
	}

	private Promise<Unit> EnterTroops(ParadeNobleModel noble)
	{
		GenerateTroops(noble);
		return ParadeEvents.ShowNobleEntry(troopsHandler)
			.AddTo(this);
	}
	#endregion
	
	#region UI
	private void ShowMenuWindow()
	{
		// Both values are read before any tutorial runs. The costume tutorial gets true as its
		// last argument only if the parade tutorial was already shown and the current parade has a
		// noble. The menu opens after both tutorial steps.
		bool isShowedParade = SingletonBehaviour<TutorialManager>.Instance.IsShowed(SupplementalTutorialModel.Categories.Parade);
		bool isNobleStarted = !bundle.Parade.IsFinished && bundle.Parade.CurrentNoble.NobleType != ParadeNobleType.None;
		SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.Parade, ()=>{
			SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.ParadeHonoraryCostume, ()=>{
				ParadeMenuWindow window = SingletonBehaviour<UIManager>.Instance.PresentUI<ParadeMenuWindow>();
				window.Initialize();
			}, isShowedParade && isNobleStarted);
		}, true);
	}

	private void ShowDeliverWindow()
	{
		SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.ParadeAngryNoble, ()=>{
			ParadeDeliverWindow window = SingletonBehaviour<UIManager>.Instance.PresentUI<ParadeDeliverWindow>();
			window.Initialize();
		}, true);
	}

	private void ShowAvatarDetail(AvatarModel avatar)
	{
		AvatarWindow window = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarWindow>();
		window.Initialize((AvatarWidgetView view) => {
			view.InitializeForNeighbor(avatar);
		}, null);
	}
	#endregion

	#region Tap Event
	private void OnKnightTap(bool isHome, ParadeAvatarControl control)
	{
		// On a neighbor's farm, tapping shows the avatar's details instead of parade actions.
		if(!isHome)
		{
			ShowAvatarDetail(control.ModelData);
			return;
		}

		// If the event is no longer visible, the player gets a message and the knight stops
		// offering talk.
		if (!ParadeManager.CheckVisible())
		{
			knight.DeactivateTalk();
			return;
		}

		// A waiting reward takes priority, and the menu opens only when nothing is left to
		// collect.
		if (CollectReceivalbleReward())
			return;

		ShowMenuWindow();
	}	

	private void OnNobleTap(bool isHome, ParadeAvatarControl control)
	{
		if(!isHome)
		{
			ShowAvatarDetail(control.ModelData);
			return;
		}

		ShowDeliverWindow();
	}

	private bool CollectReceivalbleReward()
	{
		foreach (var controller in participationControllers)
		{
			if (controller.WaitingForReceiveReward)
			{
				// collect only one star
				controller.CollectReward();
				return true;
			}
		}
		return false;
	}
	#endregion

	#region Members
	public void UpdateMembers()
	{
		MembersController.Update();
	}

	private void ClearMembers()
	{
		if (membersController != null)
		{
			membersController.Clear();
		}
		membersController = null;
	}
	#endregion

	#region Participations
	public void UpdateParticipations(bool immediate = false)
	{
		// Creates controllers for new participations and updates existing ones. Initial setup
		// passes immediate as true. The removal callback drops the controller and also removes the
		// participation from the user's bundle.
		foreach (var participation in bundle.Participations)
		{
			var controller = participationControllers.Find(p=>p.Participation == participation);
			if(controller == null)
			{
				controller = new ParadeParticipationController(participation, (ParadeParticipationController c)=>{
					participationControllers.Remove(c);
					Game.User.ParadeBundle.RemoveParticipation(c.Participation);
				});
				participationControllers.Add(controller);
			}
			controller.Update(immediate);
		}
	}

	private void ClearParticipations()
	{
		foreach (var controller in participationControllers)
		{
			controller.Clear();
		}
		participationControllers.Clear();
	}
	#endregion

	#region Started Parade Event
	public void StartParade()
	{
		// After the cheer tutorial, starts the parade under a transparent UI lock. On success it
		// refreshes the panel, arms the end watcher, and begins cheering. A conflict is shown in
		// an OK window.
		SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.ParadeCheer, ()=>{
			MembersController.OnStartParade();
			UniPromiseGameExtension.Conflict(
				UniPromiseGameExtension.WithLock(bundle.Parade.Start(), UIManager.LockType.Transparent)
				.Done(_ => UpdateSummaryPanel()).Done(_ => ObserveParadeEnd()).Done(_ => StartParadeCheering()),
				(message) => ConfirmWindow.GenerateOK(message))
			.AddTo(this);
		}, true);
	}

	public void StartParadeCheering()
	{
		// Needs troopsHandler to exist. Tapping is disabled so the deliver window cannot open
		// mid-cheer.
		knight.DeactivateTalk();
		troopsHandler.EnableTap = false;
		ParadeEvents.ParadeCheering(troopsHandler, MembersController).Done(_ => ShowNobleResult());
	}
	#endregion
	
	#region Finish Parade
	public void ExitNobleAngry()
	{
		if (troopsHandler != null)
		{
			troopsHandler.ClearIcon();
			troopsHandler.Exit(()=>{}, ()=>{}, false);
		}
		// Follows the same result path as a normal finish, but with the penalty set.
		ShowNobleResult(true);
	}

	public void CreateNextParade()
	{
		// Cancels any scheduled notification first, since the next parade is being created now.
		CancelParadeNotification();
		UniPromiseGameExtension.Conflict(
			UniPromiseGameExtension.WithLock(bundle.CreateParade(), UIManager.LockType.Transparent)
		 	.Then(_ => EnterTroops(bundle.Parade.CurrentNoble))
			.Done(_ => UpdateSummaryPanel())
			.Done(_ => ShowMenuWindow()),
			(message) => ConfirmWindow.GenerateOK(message))
		.AddTo(this);
	}

	private Promise<Unit> ShowNobleResult(bool penalty = false)
	{
		// After the result, ApplyNextParadeNoble either brings in the next noble or finishes the
		// parade.
		return ParadeEvents.ShowNobleResult(MembersController, penalty)
			.Done(_ => ApplyNextParadeNoble())
			.AddTo(this);
	}

	private Promise<Unit> FailParade()
	{
		if (troopsHandler != null)
		{
			troopsHandler.Exit(()=>{}, ()=>{}, false);
		}
		return ShowNobleResult();
	}

	private void ApplyNextParadeNoble()
	{
		// The entry promise is not awaited, so UpdateMembers runs immediately.
		if(!bundle.Parade.IsFinished)
			EnterTroops(bundle.Parade.CurrentNoble);
		else
			FinishParade();
		UpdateMembers();
	}

	private void FinishParade()
	{
		if(SceneContext.IsHome)
		{
			SetParadeNotification();
		}
		knight.ActivateTalk();
		UpdateSummaryPanel();
		if (paradeEndDisposalble != null)
		{
			paradeEndDisposalble.Dispose();
		}
	}

	private void SetParadeNotification()
	{
		// For example, with 3600 seconds until re-enable, a current time of 10:00 and endAt 10:30,
		// the reminder would fall after the event, so any existing one is cancelled instead.
		// Otherwise it is scheduled only if the player enabled parade notifications and the time
		// is outside the silent period. The id 2000 matches CancelParadeNotification.
		var seconds = bundle.Parade.SecondsUntilReEnable;
		if(GameTime.Now.AddSeconds(seconds) > EvtParade.Current.endAt)
		{
			CancelParadeNotification();
			return;
		}
		if (Game.User.notification.Check(NotificationModel.Type.Parade) && !NotificationModel.CheckSilentTime(seconds))
		{
			var message = Localization.Get("Parade.CanNextParade.Notification");
			LocalNotificationManager.SetNotification(message, seconds, 2000);
		}
	}

	private void CancelParadeNotification()
	{
		LocalNotificationManager.CancelNotification(2000);
	}
	#endregion

	private void UpdateSummaryPanel()
	{
		var result = IngameController.Instance.IngameUIRoot.IngamePanel;
		if (EvtParade.Current.IsActive)
		{
			result.SetActiveParadeSummary(true);
			result.ParadeSummary.UpdateView();
		}
		else
		{
			result.SetActiveParadeSummary(false);
		}
	}

	#region Avatar Management
	private void OnAvatarDeleted(AvatarModel avatar)
	{
		// Release or Remove avatar in participation
		if (bundle.Parade.IsStarted)
		{
			HandoffFromMember(avatar);
		}
		else
		{
			bundle.Parade.Members.RemoveAll(p=>p.AvatarId == avatar.id);
			UpdateMembers();
		}

		// Each participation that includes the deleted avatar also hands off its member.
		foreach (var participation in bundle.Participations)
		{
			var member = participation.Members.Find(p=>p.AvatarId == avatar.id);
			if (member != null)
			{
				member.Handoff();
			}
		}
	}

	private void OnAvatarCreated(AvatarModel avatar)
	{
		// Only the current parade's member is handed off. Participations are not touched.
		HandoffFromMember(avatar);
	}

	private void HandoffFromMember(AvatarModel avatar)
	{
		var member = bundle.Parade.Members.Find(p=>p.AvatarId == avatar.id);
		if(member != null)
		{
			member.Handoff();
		}
	}
	#endregion

	#region First Parade
	private Promise<Unit> CreateFirstParadeAndEntryKnight()
	{
		// The deferred resolves on success and on conflict, so a ShowPendingEvent chain always
		// continues. A conflict message is not shown here.
		var deferred = new Deferred<Unit>();
		UniPromiseGameExtension.Conflict(
			UniPromiseGameExtension.WithLock(Game.User.ParadeBundle.CreateParade(), UIManager.LockType.Transparent)
			.Then(_ => ShowKngihtEntry()).Done(_ => deferred.Resolve(Unit.Default)),
			(_) => deferred.Resolve(Unit.Default))
		.AddTo(this);
		return deferred;
	}

	private Promise<Unit> ShowKngihtEntry()
	{
		// The knight comes from the troops' boss control rather than PutKnight. The tap trigger,
		// observers and menu are set only after the entry animation.
		troopsHandler = new FirstTroopsHandler(Game.User.ParadeBundle.Parade.CurrentNoble, OnKnightTap);
		knight = troopsHandler.Troops.GetBossControl<ParadeKnightControl>();
		return ParadeEvents.ShowKngihtEntry(troopsHandler).Done(_ => {
			knight.extraTapTrigger = OnKnightTap;
			UpdateSummaryPanel();
			ObserveParadeEvent();
			ShowMenuWindow();
			knight.ActivateTalk();
		});
	}
	#endregion

	public bool CanStandTile(GridUV uv)
	{
		// With no troops, every tile is allowed. Only the guide's impassable row is restricted,
		// and only at or ahead of the troops' back point. For example, with the back point at u
		// 10, tile u 8 is allowed but u 10 and u 12 are not.
		var troops = troopsHandler == null ? null : troopsHandler.Troops;
		if(troops == null) return true;
		
		if(uv.v != FarmRoot.ParadeGuide.ImpassableV) return true;
		if(FarmRoot.Territory.Tiles.WorldToUV(troops.BackPoint).u > uv.u) return true;
		return false;
	}

	public bool IsWalkableTile(GridUV uv)
	{
		var troops = troopsHandler == null ? null : troopsHandler.Troops;
		if(troops == null) return true;

		// The tile under the boss car is never walkable. While the troops move, tiles that are not
		// standable are walkable only where the guide marks that u as passable.
		var car = troops.GetBossCar();
		if(car != null)
		{
			var carUV = FarmRoot.Territory.Tiles.WorldToUV(car.transform.position);
			if(uv == carUV) return false;
		}

		if(troops.IsMoving && !CanStandTile(uv))
		{
			if(!FarmRoot.ParadeGuide.IsPassableU(uv)) return false;
		}
		return true;
	}

	public bool IsPassableTile(GridUV uv)
	{
		var troops = troopsHandler == null ? null : troopsHandler.Troops;	
		if(troops == null) return true;

		// Unlike IsWalkableTile, this ignores the car and whether the troops are moving.
		if(CanStandTile(uv)) return true;
		if(FarmRoot.ParadeGuide.IsPassableU(uv)) return true;
		return false;
	}

	public static bool CheckVisible()
	{
		// CheckVisible tests visibility, while CheckActive below tests activity. Both show the
		// same event-end message when the check fails.
		if(!EvtParade.Current.IsVisible)
		{
			ConfirmWindow.GenerateOK(Localization.Get(
				"ParadeMenuView.EventEnd"));
			return false;
		}
		return true;
	}

	public static bool CheckActive()
	{
		if(!EvtParade.Current.IsActive)
		{
			ConfirmWindow.GenerateOK(Localization.Get(
				"ParadeMenuView.EventEnd"));
			return false;
		}
		return true;
	}

	/// <summary> Use this function when HomeScene or NeighborScene finnished </summary>
	public static void SuspendObserve()
	{
		// Tears down scene objects, subscriptions and flags but keeps Instance and the bundle, so
		// ResumeObserve can rebuild from them.
		if (ParadeManager.Instance == null)
			return;
		
		ParadeManager.Instance.ClearMembers();
		ParadeManager.Instance.ClearParticipations();

		if (ParadeManager.Instance.troopsHandler != null)
			ParadeManager.Instance.troopsHandler.ClearTroops();
		if (ParadeManager.Instance.knight != null)
			AvatarManager.ParadeAvatars.DestroyControl(ParadeManager.Instance.knight);

		if (ParadeManager.Instance.eventEndDisposable != null)
			ParadeManager.Instance.eventEndDisposable.Dispose();
		if (ParadeManager.Instance.paradeEndDisposalble != null)
			ParadeManager.Instance.paradeEndDisposalble.Dispose();

		ParadeManager.Instance.pendingEntryKnight = false;
		ParadeManager.Instance.pendingCheeringResult = false;
		ParadeManager.Instance.pendingParadeFailResult = false;
	}

	/// <summary> Use this function when HomeScene or NeighborScene started. </summary>
	public static void ResumeObserve()
	{
		// Reruns home or neighbor setup with the stored bundle. It skips Initialize's visibility
		// check and does not enable the parade objects again.
		if (ParadeManager.Instance == null)
			return;
		
		if(SceneContext.IsHome)
			ParadeManager.Instance.InitializeForHome();
		else
			ParadeManager.Instance.InitializeForNeighbor();
	}
}

/*
 * Base classes for trade tutorial steps, each run as a chain of promises. Begin returns at once if
 * the step is complete. Otherwise it resets per-run state, calls BeforeTask, runs Flow, waits for
 * IsCompleted, then calls AfterTask and releases locks and indicators. The base Flow finds the
 * trade window a frame later, and the ship-view and voyage-view subclasses then find their view in
 * its local navigation. Helpers that use tradeWindow or those views must therefore run after
 * base.Flow.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniPromise;
using UniPromise.UniRxBridge;

public abstract class TradeTutorialSequence
{
	/// <summary>
	/// Button lockers for one run; Begin adds this set to the caller's disposer, so disposing that
	/// also releases the locks.
	/// </summary>
	private CompositeDisposable buttonLocks;
	protected CompositeDisposable disposer;
	protected TradeWindow tradeWindow;

	public abstract bool IsCompleted { get; }

	protected virtual void BeforeTask () {}
	protected virtual Promise<Unit> Flow ()
	{
		return this.WaitEndOfFrameAndSetTradeWindow ();
	}
	protected virtual void AfterTask () {}
	
	private List<Indicator> indicators = new List<Indicator> ();
	
	/// <summary>
	/// Begin the sequence with specified disposer.
	/// This method returns now if IsCompleted is true.
	/// </summary>
	public Promise<Unit> Begin (CompositeDisposable disposer)
	{
		// A step that is already complete resolves immediately, without calling BeforeTask or
		// AfterTask or touching any state.
		if (this.IsCompleted) {
			return new ResolvedPromise<Unit> (Unit.Default);
		}
		this.disposer = disposer;
		this.buttonLocks = new CompositeDisposable ();
		this.ClearIndicators ();
		disposer.Add (this.buttonLocks);
		this.tradeWindow = null;
		
		this.BeforeTask ();
		// AfterTask runs before locks and indicators are cleared, and disposer and tradeWindow are
		// nulled last.
		return this.Flow ()
			.Then (_ => this.WaitCompleted ())
			.Done (_ => this.AfterTask ())
			.Done (_ => this.buttonLocks.Clear ())
			.Done (_ => this.ClearIndicators ())
			.Done (_ => this.disposer = null)
			.Done (_ => this.tradeWindow = null);
	}
	
	private Promise<Unit> WaitEndOfFrameAndSetTradeWindow ()
	{
		// Waits until the end of the next frame, then takes the first TradeWindow on the root
		// navigation stack; tradeWindow stays null if none is present.
		return Observable.ReturnUnit ().DelayFrame (1, FrameCountType.EndOfFrame).PromiseOnNext ()
			.Done (_ => {
				this.tradeWindow = SingletonBehaviour<UIManager>.Instance.RootNavigationController.UIs.Find (ui => ui is TradeWindow) as TradeWindow;
			})
			.AsUnit ()
			.AddTo (this.disposer);
	}
	private Promise<Unit> WaitCompleted ()
	{
		// Polls IsCompleted each Update and resolves on the first frame it is true.
		return Observable.EveryUpdate ().SkipWhile (_ => !this.IsCompleted).PromiseOnNext ().AsUnit ().AddTo (this.disposer);
	}
	
	protected Promise<Unit> WaitUIDidOpenOnTop (NavigationController navigation, BaseUI ui)
	{
		// Two stages: wait each frame until ui is the navigation's top UI, then until its
		// IsAnimating is false.
		return Observable.EveryUpdate ().SkipWhile (_ => navigation.TopUI != ui).PromiseOnNext ()
			.Then (_ => this.WaitUIDidOpen (ui)).AsUnit ()
			.AddTo (this.disposer);
	}
	
	protected Promise<Unit> WaitUIDidOpen (BaseUI ui)
	{
		return Observable.EveryUpdate ().SkipWhile (_ => ui.IsAnimating).PromiseOnNext ().AsUnit ().AddTo (this.disposer);
	}
	
	protected Promise<Unit> WaitTradeWindowDidOpen ()
	{
		return this.WaitUIDidOpen (this.tradeWindow);
	}
	
	protected Promise<T> WaitUIPush<T> ()
	{
		// Listens on both the root navigation and the trade window's local navigation, so a T
		// pushed on either one resolves with that UI.
		return Observable.FromEvent<BaseUI> (h => {
				SingletonBehaviour<UIManager>.Instance.RootNavigationController.OnPushUI += h;
				this.tradeWindow.localNavigation.OnPushUI += h;
			}, h => {
				if (SingletonBehaviour<UIManager>.Exist) {
					SingletonBehaviour<UIManager>.Instance.RootNavigationController.OnPushUI -= h;
				}
				this.tradeWindow.localNavigation.OnPushUI -= h;
			})
			.Where (ui => ui is T).Cast<BaseUI, T> ()
			.PromiseOnNext ().AddTo (this.disposer);
	}

	/// <summary>
	/// ShowScenario the specified scenarioKey.
	/// This method returns after the butler message window disappeared.
	/// </summary>
	protected Promise<Unit> ShowScenario (string scenarioKey)
	{
		var deferred = new Deferred<Unit> ();
		var messageWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<ButlerMessageWindow> ();
		messageWindow.Initialize (TradeTutorialScenario.GetMessages (scenarioKey), TradeTutorialScenario.GetAnimations (scenarioKey));
		messageWindow.NoticeMessageMode = true;
		messageWindow.OnDisappeared = () => deferred.Resolve (Unit.Default);
		return deferred.AddTo (this.disposer);
	}
	
	protected Indicator AddIndicator (GameObject target, Vector2 offset,
		Indicator.Direction direction = Indicator.Direction.Down, Indicator.LabelType labelType = Indicator.LabelType.Tap)
	{
		var indicator = SingletonBehaviour<UIManager>.Instance.GenerateUI<Indicator> ();
		Util.Reparent (target, indicator.gameObject);
		indicator.Initialize (direction, Indicator.Type.UI, labelType, target, offset);
		indicator.BaseDepth = UIPanel.nextUnusedDepth;
		indicator.BaseRenderQueue = BaseUI.NextUnusedRenderQueue () - 1;
		// Tracked so that ClearIndicators can close it later.
		this.indicators.Add (indicator);
		return indicator;
	}

	protected TutorialButtonLocker AddLockedButton (UIButton button)
	{
		var buttonLocker = new TutorialButtonLocker (button);
		this.buttonLocks.Add (buttonLocker);
		return buttonLocker;
	}

	protected void ClearIndicators ()
	{
		foreach (var indicator in this.indicators) {
			// Entries may already be destroyed, which Unity's null check catches, so only live
			// indicators are closed.
			if (indicator != null) {
				indicator.Close ();
			}
		}
		this.indicators.Clear ();
	}
	
	protected void ResetLocks ()
	{
		// Each locker gets DisposeAndReset before the set is cleared; the cast holds because
		// AddLockedButton is the only place entries are added.
		foreach (IDisposable d in this.buttonLocks) {
			var locker = d as TutorialButtonLocker;
			locker.DisposeAndReset ();
		}
		this.buttonLocks.Clear ();
	}
}

public abstract class TradeTutorialShipViewSequence : TradeTutorialSequence
{
	protected TradeShipView tradeShipView;
	
	protected override Promise<Unit> Flow ()
	{
		return base.Flow ()
			.Done (_ => this.tradeShipView = this.tradeWindow.localNavigation.UIs.Find (ui => ui is TradeShipView) as TradeShipView);
	}
	
	protected Promise<Unit> WaitTradeShipViewDidOpen ()
	{
		return this.WaitUIDidOpenOnTop (this.tradeWindow.localNavigation, this.tradeShipView);
	}
	
	/// <summary>
	/// Builds a state with only the current tab's flag true; on the Status tab, for example, only
	/// status is true.
	/// </summary>
	private TradeShipView.TabState TabStateWithoutCurrent {
		get {
			var currentTab = this.tradeShipView.CurrentTab;
			return new TradeShipView.TabState () {
				status = currentTab == TradeShipView.Tab.Status,
				destination = currentTab == TradeShipView.Tab.Destination,
				container = currentTab == TradeShipView.Tab.Container,
				charge = currentTab == TradeShipView.Tab.Charge,
				confirm = currentTab == TradeShipView.Tab.Confirm,
			};
		}
	}
	
	private void ApplyTradeShipViewTabState (TradeShipView.TabState tabState)
	{
		this.tradeShipView.ApplyTabState (tabState);
	}
	
	protected void RestrictTabToCurrent ()
	{
		this.tradeShipView.ApplyTabState (TabStateWithoutCurrent);
	}
	
	protected Indicator AddIndicatorAndChangeTabState (TradeShipView.Tab targetTab)
	{
		var state = TabStateWithoutCurrent;
		// Adds the target tab to the current one; with current Status and target Destination, both
		// flags end up true.
		state.status |= targetTab == TradeShipView.Tab.Status;
		state.destination |= targetTab == TradeShipView.Tab.Destination;
		state.container |= targetTab == TradeShipView.Tab.Container;
		state.charge |= targetTab == TradeShipView.Tab.Charge;
		state.confirm |= targetTab == TradeShipView.Tab.Confirm;
		this.tradeShipView.ApplyTabState (state);
		return this.AddIndicatorToTab (targetTab);
	}
	
	private Indicator AddIndicatorToTab (TradeShipView.Tab targetTab)
	{
		// The tab enum's integer value indexes TabBarElements, so the element order must match the
		// enum.
		var button = this.tradeShipView.TabBar.TabBarElements [(int)targetTab].Button;
		return AddIndicator (button.gameObject, new Vector3 (-35f, 20f, 0f));
	}
	
	protected Promise<Unit> WaitChangeTab <T> ()
	{
		// Resolves one Update frame after CurrentView holds a T.
		return this.tradeShipView.CurrentView.Where (ui => ui is T).DelayFrame (1, FrameCountType.Update).PromiseOnNext ().AsUnit ().AddTo (this.disposer);
	}
}

public abstract class TradeTutorialVoyageViewSequence : TradeTutorialSequence
{
	protected TradeVoyageView voyageView;
	
	protected override Promise<Unit> Flow ()
	{
		return base.Flow ()
			.Done (_ => this.voyageView = this.tradeWindow.localNavigation.UIs.Find (ui => ui is TradeVoyageView) as TradeVoyageView);
	}
	
	protected Promise<Unit> WaitTradeVoyageViewDidOpenOnTop ()
	{
		return this.WaitUIDidOpenOnTop (this.tradeWindow.localNavigation, this.voyageView);
	}
}

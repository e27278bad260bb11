/*
 * These classes are steps of the trade-ship tutorial. Each one reports through IsCompleted whether
 * the user's trade ship already meets its goal. Each builds its Flow by chaining promises onto the
 * base Flow: waiting for the trade window and the right view to open, showing named scenarios,
 * locking buttons and placing tap indicators. Several steps pin the ship view to a tab through
 * TradeTutorial.ForceSelectedTab in BeforeTask and clear it later. TutorialButtonLocker keeps a
 * button disabled until it is disposed.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;
using UniPromise;
using UniPromise.UniRxBridge;

/// <summary>
/// Step asking the player to load a product container. It counts as done once the ship has ever
/// voyaged or holds at least one product container.
/// </summary>
public class TradeTutorialProductContainer : TradeTutorialShipViewSequence
{
    TradeShipContainerView containerView;

    public TradeTutorialProductContainer() : base()
    {
    }

    public override bool IsCompleted
    {
        get
        {
            TradeShipModel ship = Game.User.TradeShip;
            return ship.Tutorial.HasEverVoyaged || ship.ProductContainers.Count > 0;
        }
    }

    protected override void BeforeTask()
    {
        // @override
        base.BeforeTask();

        // Pins the ship view to the container tab, whose buttons Flow reads and locks.
        TradeTutorial.ForceSelectedTab = TradeShipView.Tab.Container;
    }

    protected override Promise<UniRx.Unit> Flow()
    {
        // The current view is captured first because the lock and indicator steps below read its
        // buttons. Once the scenario ends, a downward tap indicator is placed 20 units above the
        // item-select button.
        return base.Flow()
            .Done(_ => containerView = this.tradeShipView.CurrentView.Value as TradeShipContainerView)
            .Done(_ => RestrictTabToCurrent())
            .Done(_ => AddLockedButton(containerView.CaptainSelectButton))
            .Done(_ => AddLockedButton(containerView.AvatarSelectButton))
            .Then(_ => WaitTradeWindowDidOpen())
            .Then(_ => WaitTradeShipViewDidOpen())
            .Then(_ => this.ShowScenario("select_product_container"))
            .Done(_ => this.AddIndicator(containerView.ItemSelectButton.gameObject, new Vector3(0f, 20f), Indicator.Direction.Down, Indicator.LabelType.Tap));
    }

    protected override void AfterTask()
    {
        // @override
        base.AfterTask();

        // Unpins the tab so later openings of the ship view are no longer forced to the container
        // tab.
        TradeTutorial.ForceSelectedTab = null;
    }
}
/// <summary>
/// Step for filling the fuel tank. It counts as done once the ship has ever voyaged or its current
/// fuel has reached MaxFuel.
/// </summary>
public class TradeTutorialChargeFuel : TradeTutorialShipViewSequence
{
    TipsMessage tips;

    public TradeTutorialChargeFuel() : base()
    {
    }

    public override bool IsCompleted
    {
        get
        {
            TradeShipModel ship = Game.User.TradeShip;
            return ship.Tutorial.HasEverVoyaged || ship.CurrentFuel >= Game.User.TradeShip.MaxFuel;
        }
    }

    protected override void BeforeTask()
    {
        // @override
        base.BeforeTask();

        TradeTutorial.ForceSelectedTab = TradeShipView.Tab.Container;
    }

    protected override Promise<UniRx.Unit> Flow()
    {
        // After the first scenario, an indicator marks the Charge tab and the flow waits until the
        // charge view is current. It then clears the indicator and restricts tabs again so the
        // player stays on the charge view while the tips are shown.
        return base.Flow()
            .Done(_ => RestrictTabToCurrent())
            .Done(_ => LockButtonContainerViewIfNeed())
            .Then(_ => WaitTradeWindowDidOpen())
            .Then(_ => WaitTradeShipViewDidOpen())
            .Then(_ => this.ShowScenario("change_charge_menu"))
            .Done(_ => AddIndicatorAndChangeTabState(TradeShipView.Tab.Charge))
            .Then(_ => this.WaitChangeTab<TradeShipHomeChargeView>())
            .Done(_ => ClearIndicators())
            .Done(_ => RestrictTabToCurrent())
            .Then(_ => this.ShowScenario("charge_fuel"))
            .Done(_ => ShowTips());
    }

    /// <summary>
    /// Locks the captain, avatar, item, lock and unload buttons only when the container view is
    /// current; otherwise it returns with nothing locked.
    /// </summary>
    void LockButtonContainerViewIfNeed()
    {
        var view = this.tradeShipView.CurrentView.Value as TradeShipContainerView;
        if (view == null) {
            return;
        }

        this.AddLockedButton(view.CaptainSelectButton);
        this.AddLockedButton(view.AvatarSelectButton);
        this.AddLockedButton(view.ItemSelectButton);
        this.AddLockedButton(view.LockButton);
        this.AddLockedButton(view.UnloadButton);
    }

    /// <summary>
    /// Reads the charge button from the charge view that Flow waited for just before this call.
    /// </summary>
    void ShowTips()
    {
        var view = this.tradeShipView.CurrentView.Value as TradeShipHomeChargeView;
        var chargeButton = view.TradeShipChargeFuelPanel.ChargeFuelButton;

        tips = SingletonBehaviour<UIManager>.Instance.GenerateUI<TipsMessage>();
        Util.Reparent(chargeButton.gameObject, tips.gameObject);
        tips.Initialize(Localization.Get("TradeShip.Tutorial.ChargeFuelTips"), new Vector2(-30, 0));
        // Takes the next unused panel depth and a render queue one below the next unused value, so
        // the tips are ordered relative to the UI already open.
        tips.BaseDepth = UIPanel.nextUnusedDepth;
        tips.BaseRenderQueue = BaseUI.NextUnusedRenderQueue() - 1;
        tips.Open();
    }

    protected override void AfterTask()
    {
        // @override
        base.AfterTask();

        TradeTutorial.ForceSelectedTab = null;

        // Closes the tips opened in the last step of Flow.
        tips.Close();
    }
}
/// <summary>
/// Step that sends the ship on its first voyage. It counts as done once the ship has ever voyaged.
/// </summary>
public class TradeTutorialVoyageToCity : TradeTutorialShipViewSequence
{
    ConfirmVoyageView confirmView;

    public TradeTutorialVoyageToCity() : base()
    {
    }

    public override bool IsCompleted
    {
        get
        {
            TradeShipModel ship = Game.User.TradeShip;
            return ship.Tutorial.HasEverVoyaged;
        }
    }

    protected override void BeforeTask()
    {
        // @override
        base.BeforeTask();

        TradeTutorial.ForceSelectedTab = TradeShipView.Tab.Charge;
    }

    protected override Promise<UniRx.Unit> Flow()
    {
        // Same pattern as the fuel step, with the Confirm tab. confirmView is captured only after
        // the tab change so the final indicator can point at its voyage button.
        return base.Flow()
            .Done(_ => RestrictTabToCurrent())
            .Done(_ => LockButtonContainerViewIfNeed())
            .Then(_ => WaitTradeWindowDidOpen())
            .Then(_ => WaitTradeShipViewDidOpen())
            .Then(_ => this.ShowScenario("change_confirm_menu"))
            .Done(_ => AddIndicatorAndChangeTabState(TradeShipView.Tab.Confirm))
            .Then(_ => this.WaitChangeTab<ConfirmVoyageView>())
            .Done(_ => ClearIndicators())
            .Done(_ => confirmView = this.tradeShipView.CurrentView.Value as ConfirmVoyageView)
            .Done(_ => RestrictTabToCurrent())
            .Then(_ => this.ShowScenario("voyage_to_city"))
            .Done(_ => this.AddIndicator(confirmView.VoyageButton.gameObject, new Vector3(0f, 20f), Indicator.Direction.Down, Indicator.LabelType.Tap));
    }

    /// <summary>
    /// Locks the same five container-view buttons as the fuel step, and also only when the
    /// container view is current.
    /// </summary>
    void LockButtonContainerViewIfNeed()
    {
        var view = this.tradeShipView.CurrentView.Value as TradeShipContainerView;
        if (view == null) {
            return;
        }

        this.AddLockedButton(view.CaptainSelectButton);
        this.AddLockedButton(view.AvatarSelectButton);
        this.AddLockedButton(view.ItemSelectButton);
        this.AddLockedButton(view.LockButton);
        this.AddLockedButton(view.UnloadButton);
    }

    protected override void AfterTask()
    {
        // @override
        base.AfterTask();

        // Generates the voyage tutorial sequence and starts it straight away, so that sequence
        // follows this step.
        SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceTradeVoyageTutorial>(false, false);
        SingletonBehaviour<SequenceManager>.Instance.StartSequence(null);
    }
}
/// <summary>
/// Step shown while the voyage runs. It counts as done once the ship has ever arrived at the
/// Hilminer city or the current voyage is completed. Its flow locks the retire button before
/// waiting for the voyage view.
/// </summary>
public class TradeTutorialCompleteVoyage : TradeTutorialVoyageViewSequence
{
    public TradeTutorialCompleteVoyage() : base()
    {
    }

    public override bool IsCompleted
    {
        get
        {
            TradeShipModel ship = Game.User.TradeShip;
            return ship.Tutorial.HasEverArrivedHilminer || ship.Voyage.IsCompleted;
        }
    }

    protected override Promise<UniRx.Unit> Flow()
    {
        return base.Flow()
            .Done(_ => AddLockedButton(voyageView.RetireButton))
            .Then(_ => WaitTradeWindowDidOpen())
            .Then(_ => WaitTradeVoyageViewDidOpenOnTop())
            .Then(_ => this.ShowScenario("voyage_wait_complete"));
    }
}
/// <summary>
/// Step for collecting the voyage reward. It counts as done once the ship has ever arrived at the
/// Hilminer city.
/// </summary>
public class TradeTutorialReceiveReward : TradeTutorialVoyageViewSequence
{
    public TradeTutorialReceiveReward() : base()
    {
    }

    public override bool IsCompleted
    {
        get
        {
            TradeShipModel ship = Game.User.TradeShip;
            return ship.Tutorial.HasEverArrivedHilminer;
        }
    }

    protected override Promise<UniRx.Unit> Flow()
    {
        // The value produced by the diary-window wait is handed to WaitUIDidOpen, so the reward
        // scenario starts only after that window has finished opening. Indicators and locks are
        // cleared first so the window can be used.
        return base.Flow()
            .Then(_ => WaitTradeWindowDidOpen())
            .Then(_ => WaitTradeVoyageViewDidOpenOnTop())
            .Then(_ => CityTapFlow())
            .Then(_ => this.WaitUIPush<TradeVoyageDiaryWindow>())
            .Done(_ => ClearIndicators())
            .Done(_ => ResetLocks())
            .Then(v => WaitUIDidOpen(v))
            .Then(_ => this.ShowScenario("receive_reward"))
            .Then(_ => this.WaitUIPush<TradeVoyageCityMenuView>())
            .Then(_ => this.ShowScenario("city_menu_introduction"));
    }

    /// <summary>
    /// Locks the my-ship button and the first ship icon on the map, so the Hilminer city icon is
    /// the target left for the player.
    /// </summary>
    Promise<UniRx.Unit> CityTapFlow()
    {
        return this.ShowScenario("voyage_completed")
            .Done(_ => AddLockedButton(voyageView.MyShipButton))
            .Done(_ => AddLockedButton(voyageView.WorldMapView.ShipIcons[0].Button))
            .Then(_ => ScrollToCity())
            .Done(_ => AddIndicatorToCity());
    }

    Promise<UniRx.Unit> ScrollToCity()
    {
        // Uses the first master city flagged IsHilminer.
        var city = Game.Mst.Cities.Find(m => m.IsHilminer);
        voyageView.ScrollToCity(city);
        // Resolves one second after the scroll starts. Input is blocked by a transparent lock
        // during that time, and the timer is tied to the sequence's disposer.
        return Observable.Timer(TimeSpan.FromSeconds(1)).PromiseOnNext().AsUnit().WithLock(UIManager.LockType.Transparent).AddTo(disposer);
    }

    Indicator AddIndicatorToCity()
    {
        var icon = voyageView.WorldMapView.CityIcons.Find(c => c.MstCity.IsHilminer);
        return this.AddIndicator(icon.gameObject, new Vector3(0f, 20f), Indicator.Direction.Down, Indicator.LabelType.Tap);
    }
}
/// <summary>
/// Step for starting the return voyage. It counts as done when the ship has no avatar containers or
/// none of them is a captain, whatever the tutorial flags say. For example, two non-captain avatars
/// make it complete. Otherwise it depends on HasEverStartedReturnVoyage.
/// </summary>
public class TradeTutorialReturnMyCity : TradeTutorialVoyageViewSequence
{
    public TradeTutorialReturnMyCity() : base()
    {
    }

    public override bool IsCompleted
    {
        get
        {
            TradeShipModel ship = Game.User.TradeShip;
            if (ship.AvatarContainers.Count == 0) {
                return true;
            }
            if (!ship.AvatarContainers.Any(a => a.IsCaptain)) {
                return true;
            }
            return ship.Tutorial.HasEverStartedReturnVoyage;
        }
    }

    protected override void BeforeTask()
    {
        // @override
        base.BeforeTask();

        TradeTutorial.ForceSelectedTab = TradeShipView.Tab.Charge;
    }

    protected override Promise<UniRx.Unit> Flow()
    {
        // The forced Charge tab is cleared inside the flow once the ship view has opened, not in
        // AfterTask. The following scenario therefore runs with tabs free.
        return base.Flow()
            .Done(_ => AddLockedButton(voyageView.RetireButton))
            .Then(_ => WaitTradeWindowDidOpen())
            .Then(_ => WaitTradeVoyageViewDidOpenOnTop())
            .Then(_ => this.ShowScenario("return_to_my_city"))
            .Done(_ => AddIndicatorToMyShipButton())
            .Then(_ => this.WaitUIPush<TradeShipView>())
            .Then(v => WaitUIDidOpen(v))
            .Done(_ => ClearIndicators())
            .Done(_ => ResetLocks())
            .Done(_ => TradeTutorial.ForceSelectedTab = null)
            .Then(_ => this.ShowScenario("charge_fuel_in_city"));
    }

    Indicator AddIndicatorToMyShipButton()
    {
        return this.AddIndicator(voyageView.MyShipButton.gameObject, new Vector3(0f, 20f), Indicator.Direction.Down, Indicator.LabelType.Tap);
    }
}
/// <summary>
/// Counts as done when the tutorial is finished or the ship is home with its voyage completed. Flow
/// adds nothing to the base flow.
/// </summary>
public class TradeTutorialCompleteReturn : TradeTutorialVoyageViewSequence
{
    public TradeTutorialCompleteReturn() : base()
    {
    }

    public override bool IsCompleted
    {
        get
        {
            TradeShipModel ship = Game.User.TradeShip;
            return ship.Tutorial.IsDone || (ship.IsHome && ship.Voyage.IsCompleted);
        }
    }

    protected override Promise<UniRx.Unit> Flow()
    {
        return base.Flow();
    }
}
/// <summary>
/// Final step. It derives from the plain tutorial sequence, not from a ship-view or voyage-view
/// one.
/// </summary>
public class TradeTutorialNewOceanRoute : TradeTutorialSequence
{
    public TradeTutorialNewOceanRoute() : base()
    {
    }

    public override bool IsCompleted
    {
        get
        {
            TradeShipModel ship = Game.User.TradeShip;
            return ship.Tutorial.IsDone;
        }
    }

    protected override void BeforeTask()
    {
        // @override
        base.BeforeTask();

        TradeTutorial.ForceSelectedTab = TradeShipView.Tab.Status;
    }

    protected override Promise<UniRx.Unit> Flow()
    {
        // TutorialDone on the ship controller is called last, only after the route activation and
        // the final scenario have both resolved.
        return base.Flow()
            .Then(_ => WaitTradeWindowDidOpen())
            .Then(_ => WaitReceiveReward())
            .Then(_ => WaitNormal())
            .Then(_ => this.ShowScenario("my_city_return_complete"))
            .Then(_ => ActivateOceanRoute())
            .Then(_ => this.ShowScenario("lock_container"))
            .Then(_ => TradeManager.ShipController.TutorialDone());
    }

    /// <summary>
    /// Unpins the Status tab that BeforeTask set.
    /// </summary>
    protected override void AfterTask()
    {
        TradeTutorial.ForceSelectedTab = null;
    }

    /// <summary>
    /// Resolves at once if the reward was already received. Otherwise it waits for the diary window
    /// to be pushed and then for the trade window to be on top of its navigation again.
    /// </summary>
    Promise<UniRx.Unit> WaitReceiveReward()
    {
        if (Game.User.TradeShip.Voyage.IsRewardReceived) {
            return new ResolvedPromise<UniRx.Unit>(UniRx.Unit.Default);
        }

        return this.WaitUIPush<TradeVoyageDiaryWindow>()
            .Then(_ => this.WaitUIDidOpenOnTop(tradeWindow.navigation, tradeWindow));
    }

    Promise<UniRx.Unit> WaitNormal()
    {
        // Where drops false values, so this resolves on the first time the trade state reports
        // normal.
        return TradeManager.State.IsNormal.Where(m => m).PromiseOnNext().AsUnit().AddTo(disposer);
    }

    Promise<UniRx.Unit> ActivateOceanRoute()
    {
        // The deferred resolves only when the route-activation sequence finishes. Newly available
        // cities are activated first. The route used is the first master route from the home city
        // to the Albatross city.
        var d = new Deferred<UniRx.Unit>();
        TradeManager.CityController.ActivateNewlyCityies()
            .Done(_ => {
                var oceanRoute = Game.Mst.OceanRoutes.Find(m => m.FromMstCity.IsHome && m.ToMstCity.IsAlbatross);
                var sequence = SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceTradeActivateOceanRoute>(false, false);
                sequence.SetParameters(oceanRoute);
                SingletonBehaviour<SequenceManager>.Instance.StartSequence(() => {
                    d.Resolve(UniRx.Unit.Default);
                });
            });
        return d.AddTo(disposer);
    }
}

/// <summary>
/// Disables a UIButton and keeps it disabled while the watcher is alive, because any switch back to
/// enabled is immediately undone.
/// </summary>
public class TutorialButtonLocker : IDisposable
{
    private UIButton button;
    private bool originalButtonEnable;
    private IDisposable observer;

    public TutorialButtonLocker(UIButton button)
    {
        this.button = button;
        // The enabled state before locking is kept so DisposeAndReset can restore it.
        this.originalButtonEnable = button.isEnabled;
        button.isEnabled = false;
        // ObserveEveryValueChanged checks isEnabled every frame, so other code that re-enables the
        // button is overridden on the next check.
        this.observer = button.ObserveEveryValueChanged(b => b.isEnabled)
            .Where(enable => enable)
            .Subscribe(enabled => button.isEnabled = false);
    }

    /// <summary>
    /// Stops the watcher before restoring the saved state; in the other order the watcher would
    /// disable the button again. The null check covers a button destroyed meanwhile.
    /// </summary>
    public void DisposeAndReset()
    {
        Dispose();
        if (button != null) {
            button.isEnabled = originalButtonEnable;
        }
    }

    /// <summary>
    /// Stops watching only, so the button stays disabled.
    /// </summary>
    public void Dispose()
    {
        this.observer.Dispose();
    }
}

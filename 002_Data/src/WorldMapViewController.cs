/*
 * Builds the world map from game state through WorldMapView: city icons with labels and click
 * handlers, available routes, the player's ship, event ships and typhoons. Refresh rebuilds
 * cities, routes and ships. Typhoons are set up only in the constructor, and ones that have not
 * started yet are created when their start time arrives. Ship controllers are kept in fields so a
 * later Refresh can dispose or keep them. Public methods set city selection and destination pins,
 * and scroll a UIScrollView to the ship, the home city or a given city.
 */
using Model;
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniPromise;

public class WorldMapViewController
{
    /// <summary>
    /// Tags that name each ship icon in the view, so the same icon can be put and later deleted.
    /// </summary>
    private const string MyShip = "MyShip";
    private const string RepairShip = "RepairShip";
    private const string PirateShip = "PirateShip";
    
    private WorldMapView view;
    /// <summary>
    /// One controller per shown typhoon. Each one removes itself through the callback given in
    /// GenerateTyphoon.
    /// </summary>
    private List<MapTyphoonController> typhoonControllers = new List<MapTyphoonController>();
    private MyShipIconController myShipController;
    private TargetableShipIconController repaireShipController;
    private TargetableShipIconController pirateShipController;
    private Action<MapCityIcon> onCityClick;
    private Action onMyShipClick;

    public WorldMapViewController(WorldMapView view, Action<MapCityIcon> onCityClick, Action onMyShipClick)
    {
        this.view = view;
        this.onCityClick = onCityClick;
        this.onMyShipClick = onMyShipClick;

        // The view is initialized before Refresh puts icons into it.
        view.Initialize();
        Refresh();
        ApplyTyphoon();
    }

    private bool IsShowMyShip {
        get {
            var tradeShip = Game.User.TradeShip;
            // The ship is hidden only while it is voyaging and retiring; outside a voyage it is
            // always shown.
            return !(tradeShip.IsVoyaging && tradeShip.Voyage.IsRetiring.Value);
        }
    }
    
    // 都市のアイコン描画
    private void ShowCity()
    {
        var city = Game.User.TradeShip.AvailableCities;
        foreach (var mstCity in Game.Mst.Cities) {
            var cityIcon = view.PutCityIcon(mstCity);
            // An icon is toned up only when the city is both reachable and activated. Activated
            // but unreachable cities still call onCityClick.
            cityIcon.Enabled = city.Contains(mstCity) && mstCity.Activation;
            view.PutIconLabel(cityIcon, mstCity.Name);

            if (mstCity.Activation) {
                cityIcon.OnClick = OnCityClicked;
            } else {
                cityIcon.OnClick = OnNotActivatedCityClicked;
            }
        }
    }

    //  航路線描画
    private void ShowRoute()
    {
        foreach (var route in Game.User.TradeShip.AvailableOceanRoutes) {
            view.ShowRoute(route);
        }
    }

    // 船のアイコン描画
    private void ShowMyShip()
    {
        // Disposes the previous controller first, which destroys its ship and ends its interval.
        if (myShipController != null) {
            myShipController.Dispose();
            myShipController = null;
        }

        if (!IsShowMyShip) {
            // When hidden, the icon is deleted and myShipController stays null.
            view.DeleteShipIcon(MyShip);
            return;
        }

        var shipIcon = view.PutShipIcon(MyShip);
        var tradeShip = Game.User.TradeShip;

        MstOceanRoute route = null;
        // After a retire event whose reward has been received, the ship is drawn on the default
        // voyage's route instead of the voyage's own route.
        if (tradeShip.Voyage.VoyageEvents.Exists((ve) => ve.IsRetire) && tradeShip.Voyage.IsRewardReceived) {
            route = TradeShipVoyageModel.Default.MstOceanRoute;
        }
        else {
            route = tradeShip.Voyage.MstOceanRoute;
        }
        var routeCurve = view.GenerateOceanRouteCurve(route);
        myShipController = new MyShipIconController(shipIcon, tradeShip, routeCurve, OnMyShipClicked);
    }

    // 台風描画
    private void ApplyTyphoon()
    {
        var typhoons = Game.Ag.Typhoons;
        foreach (var typhoon in typhoons) {
            // Typhoons that have not started yet wait for their start; started ones are drawn only
            // if active, and without the start animation.
            if (typhoon.StartAt > GameTime.Now) {
                WaitGenerateTyphoon(typhoon);
                continue;
            }

            if (!typhoon.IsActive) {
                continue;
            }

            GenerateTyphoon(typhoon, false);
        }
    }

    private void WaitGenerateTyphoon(AgTyphoon typhoon)
    {
        // The per-second ticks do nothing. Completion at StartAt creates the typhoon with its
        // start animation, and the wait ends with the view.
        AlrezoObservable.EverySecondUntil(typhoon.StartAt).Subscribe(_ =>
        {

        }, () =>
        {
            GenerateTyphoon(typhoon, true);
        }).AddTo(view);
    }

    private void GenerateTyphoon(AgTyphoon typhoon, bool startAnimation)
    {
        // A typhoon that already has a controller is skipped, so a repeated request adds no second
        // icon.
        if (typhoonControllers.Exists((tc) => tc.AgTyphoon == typhoon)) {
            return;
        }
        var mapTyphoon = view.PutTyphoon(typhoon.Id.ToString());
        // When the controller finishes, it leaves the list and its view object is deleted under
        // the same id key used by PutTyphoon.
        var controller = new MapTyphoonController(mapTyphoon, typhoon, startAnimation, (tc)=> {
            typhoonControllers.Remove(tc);
            view.DeleteTyphoon(tc.AgTyphoon.Id.ToString());
        });
        typhoonControllers.Add(controller);
    }

    // 突発の船描画
    private void ApplyVoyageEventShip()
    {
        var voyageEvent = Game.User.TradeShip.Voyage.CurrentEvent;
        // The repair ship is shown only during a repair shop event. The pirate ship is shown only
        // during hijacking, using the event's map asset path.
        ApplyRepairShip(voyageEvent != null && voyageEvent.category == VoyageEventCategory.Repairshop);

        if (voyageEvent == null || voyageEvent.category != VoyageEventCategory.Hijacking) {
            ApplyPirateShip(false, null);
        }
        else {
            ApplyPirateShip(true, voyageEvent.WorldMapAssetPath);
        }
    }

    private void ApplyRepairShip(bool isEncountering)
    {
        if (isEncountering) {
            // An existing controller is kept, so a Refresh during the same encounter does not
            // rebuild the ship.
            if (repaireShipController == null) {
                repaireShipController = ShowVoyageEventShip(RepairShip, "Prefabs/TradeShip/RepairShip");
            }
        }
        else {
            if (repaireShipController != null) {
                // When the encounter ends, the ship object is destroyed first and then its icon is
                // deleted.
                repaireShipController.Dispose();
                repaireShipController = null;
                view.DeleteShipIcon(RepairShip);
            }
        }

    }

    private void ApplyPirateShip(bool isEncountering, string assetPath)
    {
        if (isEncountering) {
            if (pirateShipController == null) {
                pirateShipController = ShowVoyageEventShip(PirateShip, assetPath);
            }
        }
        else {
            if (pirateShipController != null) {
                pirateShipController.Dispose();
                pirateShipController = null;
                view.DeleteShipIcon(PirateShip);
            }
        }
    }

    private TargetableShipIconController ShowVoyageEventShip(string shipIconTag, string assetPath)
    {
        var shipIcon = view.PutShipIcon(shipIconTag);
        var tradeShip = Game.User.TradeShip;
        // Event ships use the voyage's own route, even when ShowMyShip has switched to the default
        // route.
        var route = tradeShip.Voyage.MstOceanRoute;
        var routeCurve = view.GenerateOceanRouteCurve(route);
        return new TargetableShipIconController(shipIcon, assetPath, tradeShip, routeCurve);
    }
    
    /// <summary>
    /// リストの都市を選択状態に変更する。
    /// </summary>
    public void SelectCity(MstCity mstCity)
    {
        foreach (var icon in view.CityIcons) {
            // Every icon is set, so the matching one tweens up and all others tween back.
            // UnselectCity passes null through here.
            icon.IsSelected = (icon.MstCity == mstCity);
        }
    }

    /// <summary>
    /// 全都市の選択状態を解除する。
    /// </summary>
    public void UnselectCity()
    {
        SelectCity(null);
    }

    /// <summary>
    /// リストの都市にDestinationPinを表示する。
    /// </summary>
    public void ShowDestinationPin(MstCity mstCity)
    {
        foreach (var icon in view.CityIcons) {
            icon.IsDestination = (icon.MstCity == mstCity);
        }
    }

    /// <summary>
    /// 全都市のDestinationPinを非表示にする。
    /// </summary>
    public void ResetDestinationPin()
    {
        foreach (var icon in view.CityIcons) {
            icon.IsDestination = false;
        }
    }

    public void Refresh()
    {
        ShowCity();
        ShowRoute();
        ShowMyShip();
        ApplyVoyageEventShip();
    }

    public Transform GetCityPosition(MstCity city)
    {
        // Goes through PutCityIcon, the same call ShowCity uses to place the icon.
        var cityIcon = view.PutCityIcon(city);
        return cityIcon.transform;
    }

    public Transform GetMyShipPosition()
    {
        return view.PutShipIcon(MyShip).transform;
    }

    // ScrollViewを船か、アイコンが無い場合ホームに合わせる。
    public void ScrollViewFocusToMyShipOrMyCity(UIScrollView scrollView)
    {
        // This uses myShipController only when the last Refresh built it and IsShowMyShip still holds.
        // Otherwise it falls back to the home city, which must exist.
        if (IsShowMyShip && myShipController != null) {
            // Moves the content by minus the ship's map position.
            scrollView.MoveRelative(-myShipController.Position);
        }
        else {
            var icon = view.CityIcons.Find(i => i.MstCity.IsHome);
            scrollView.MoveRelative(-icon.Position);
        }
    }

    // ScrollViewを都市に合わせる。
    public void ScrollViewScrollToCity(UIScrollView scrollView, MstCity mstCity)
    {
        var icon = view.CityIcons.Find((c) => c.MstCity == mstCity);

        // Each frame, diff is the icon position plus the scroll offset, and the view moves back by
        // 5·deltaTime of it until diff is 5 units or less. For example, diff (100,0) at deltaTime
        // 0.02 moves (-10,0). The scroll ends with the scroll view.
        Observable.EveryUpdate().Select(_ => icon.Position + (Vector2)scrollView.transform.localPosition)
            .TakeWhile(diff => diff.magnitude > 5f)
            .Select(diff => -Vector2.Lerp(Vector2.zero, diff, Time.deltaTime * 5f))
            .Subscribe(delta =>
        {
            scrollView.MoveRelative(delta);
        }).AddTo(scrollView);
    }

    private void OnCityClicked(MapCityIcon cityIcon)
    {
        if (onCityClick != null) {
            onCityClick(cityIcon);
        }
    }

    private void OnNotActivatedCityClicked(MapCityIcon cityIcon)
    {
        // A city that is not activated shows a localized notice at the icon's world position
        // instead of calling onCityClick.
        SingletonBehaviour<PopupMessageNotifier>.Instance.NoticeMessageOnUI(Localization.Get("TradeShip.WorldMap.NotActivatedCity.OnTap"), cityIcon.transform.position, SeType.Normal);
    }

    private void OnMyShipClicked()
    {
        if (onMyShipClick != null) {
            onMyShipClick();
        }
    }
}

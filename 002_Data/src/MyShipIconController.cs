/*
 * Drives the player's own ship icon. The constructor creates the prefab for the ship's grade under
 * the icon, binds it to the trade ship model, gives it and the route curve to the MapShipIcon, and
 * applies the current state. While the ship is voyaging, the state is reapplied every second until
 * the voyage ends. Dispose destroys the created ship and ends the subscriptions.
 */
using System;
using UniRx;

public class MyShipIconController : IDisposable
{
    private MapShipIcon shipIcon;
    private TradeShipModel tradeShip;
    private TradeShipBehaviour shipBehaviour;
    private CompositeDisposable disposable = new CompositeDisposable();

    public MyShipIconController(MapShipIcon shipIcon, TradeShipModel tradeShip, OceanRouteCurve routeCurve, Action onClick)
    {
        this.shipIcon = shipIcon;
        this.tradeShip = tradeShip;

        UnloadShipBehaviour();
        var prefab = TradeShipResources.Instance.GetMyShipWithGrade(tradeShip.Grade);
        shipBehaviour = prefab.InstantiateTo<TradeShipBehaviour>(shipIcon.transform);
        shipBehaviour.InitializeUI(true);
        shipBehaviour.BindModel(tradeShip);

        shipIcon.Initialize(routeCurve, shipBehaviour);
        shipIcon.OnClick = onClick;

        Apply();

        if (tradeShip.IsVoyaging) {
            // The interval goes into its own set so the callback can end it when the voyage
            // finishes. It is also added to the controller's set for Dispose, and to the icon so
            // it ends when the icon is destroyed.
            CompositeDisposable intervalDisposable = new CompositeDisposable();
            Observable.Interval(TimeSpan.FromSeconds(1))
                .Subscribe(_ =>
            {
                Apply();
                if (!tradeShip.IsVoyaging) {
                    intervalDisposable.Dispose();
                }
            }).AddTo(intervalDisposable).AddTo(disposable).AddTo(shipIcon);
        }
    }

    private void Apply()
    {
        var progress = tradeShip.Voyage.CurrentProgress;

        shipIcon.Apply(progress);

        if (tradeShip.IsVoyaging) {
            // During an event encounter the ship idles and shows the warning icon; otherwise it
            // moves. Once the voyage ends, only the stop animation is set and the warning icon is
            // left unchanged.
            if (tradeShip.Voyage.IsEncounteringEvent) {
                shipIcon.SetToIdleAnimation();
                shipIcon.SetActiveWarningIcon(true);
            }
            else {
                shipIcon.SetToMoveAnimation();
                shipIcon.SetActiveWarningIcon(false);
            }
        }
        else {
            shipIcon.SetToStopAnimation();
        }
    }

    private void UnloadShipBehaviour()
    {
        if (shipBehaviour != null) {
            UnityEngine.Object.Destroy(shipBehaviour.gameObject);
        }
    }
    
    public UnityEngine.Vector2 Position {
        get { return shipIcon.Position; }
    }

    public void Dispose()
    {
        UnloadShipBehaviour();
        disposable.Dispose();
    }
}

/*
 * Places another ship on the player's route a fixed distance from the player's ship, turned to
 * face it. The constructor creates the prefab found from the given path under the icon, disables
 * the icon's button, and positions the ship once.
 */
using UnityEngine;

public class TargetableShipIconController : System.IDisposable
{
    private static readonly float ShipDistance = 50f;

    private MapShipIcon shipIcon;
    private TradeShipModel targetTradeShip;
    private OceanRouteCurve routeCurve;
    private TradeShipBehaviour shipBehaviour;

    public TargetableShipIconController(MapShipIcon shipIcon, string drawerResourcePath, TradeShipModel targetTradeShip, OceanRouteCurve routeCurve)
    {
        this.shipIcon = shipIcon;
        this.targetTradeShip = targetTradeShip;
        this.routeCurve = routeCurve;

        UnloadShipBehaviour();
        var prefab = TradeShipResources.Instance.GetOhterShip(drawerResourcePath);
        shipBehaviour = prefab.InstantiateTo<TradeShipBehaviour>(shipIcon.transform);
        shipBehaviour.InitializeUI(true);

        shipIcon.Initialize(routeCurve, shipBehaviour);
        shipIcon.Button.isEnabled = false;

        Apply();
    }

    private void Apply()
    {
        var progress = targetTradeShip.Voyage.CurrentProgress;
        // The offset of 50 is measured in curve length toward the route's middle. For example,
        // with length 1000, progress 0.7 gives 650, which is 0.65, and progress 0.2 gives 0.25.
        var targetProgress = routeCurve.Length * progress;
        if (progress >= 0.5f) {
            targetProgress -= ShipDistance;
        }
        else {
            targetProgress += ShipDistance;
        }

        var tweeknedProgress = targetProgress / routeCurve.Length;

        shipIcon.Apply(tweeknedProgress, Game.User.TradeShip.Voyage.CurrentProgress);
        shipIcon.SetToIdleAnimation();
    }

    private void UnloadShipBehaviour()
    {
        if (shipBehaviour != null) {
            UnityEngine.Object.Destroy(shipBehaviour.gameObject);
        }
    }

    public void Dispose()
    {
        UnloadShipBehaviour();
    }
}

/*
 * Confirmation window that lists trade-ship product containers in a grid. The static factories
 * build the window through ConfirmWindow's generic builders and then fill it. The locked variant
 * also sets a re-confirm message when any container is locked.
 */
using System.Collections.Generic;
using UnityEngine;

public class TradeProductContainerConfirmWindow : CrystalRequestConfirmWindow
{
    [SerializeField] private UIGrid grid;
    [SerializeField] private Prefab elementPrefab;

    public static TradeProductContainerConfirmWindow GenerateOK(string message, List<TradeShipProductContainerModel> containers)
    {
        var window = ConfirmWindow.GenerateOK<TradeProductContainerConfirmWindow>(message, null);
        window.Initialize(containers);
        return window;
    }

    public static TradeProductContainerConfirmWindow GenerateYesNo(string message, List<TradeShipProductContainerModel> containers)
    {
        var window = ConfirmWindow.GenerateYesNo<TradeProductContainerConfirmWindow>(message, null);
        window.Initialize(containers);
        return window;
    }

    public static TradeProductContainerConfirmWindow GenerateYesNoWithLockedConfirmIfNeed(string message, List<TradeShipProductContainerModel> containers)
    {
        var window = TradeProductContainerConfirmWindow.GenerateYesNo(message, containers);
        // With three containers of which one is locked the re-confirm message is set; with none
        // locked it stays unset.
        if (containers.Exists(c => c.Locked)) {
            window.ReConfirmMessage = Localization.Get("TradeShip.LockProduct.Confirm");
        }
        return window;
    }

    protected void Initialize(List<TradeShipProductContainerModel> containers)
    {
        // Clears CrystalRequest, so the inherited crystal request carries no request in this
        // window.
        CrystalRequest = null;
        foreach (var container in containers) {
            // One widget is created under the grid per container, and Reposition lays them out
            // once all are added; an empty list leaves the grid empty.
            var widget = elementPrefab.InstantiateTo<TradeShipProductContainerWidget>(grid.transform);
            widget.Initialize(container);
        }
        grid.Reposition();
    }
}

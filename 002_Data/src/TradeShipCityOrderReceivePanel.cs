/*
 * Lets the player pick and accept an order at a city with no order in progress. Initialize
 * rebuilds the detail widget and the sheet list from this city's master sheets, sorted by
 * ascending Difficulty. It collects whichever of the city's small, medium and large orders exist,
 * and pairs each sheet element with the order using that sheet, or null. Selecting a sheet
 * highlights it and shows its order in the detail widget. OnReceiveButton checks money, free
 * containers and dress code, then a tutorial insert shows a confirmation whose OK receives the
 * order and opens the detail window.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UniRx;
using UniLinq;
using UniPromise;

/// <summary>
/// 街の依頼(依頼受け取り)
/// </summary>
public class TradeShipCityOrderReceivePanel : MonoBehaviour {

    [SerializeField] Prefab oderSheetElementPrefab;
    [SerializeField] Prefab orderDetailWidgetPrefab;

    [SerializeField] UIGrid orderElementRoot;
    [SerializeField] Transform orderDetailWidgetRoot;

    [SerializeField] UIButton receiveButton;

    TradeShipModel tradeShip;
    TradeShipCityModel city;

    /// <summary>
    /// Master sheets for the current city, replaced by a new sorted list on every Initialize.
    /// </summary>
    List<Model.MstCityOrderSheet> mstCityOrderSheets = new List<Model.MstCityOrderSheet>();
    /// <summary>
    /// Up to three orders offered by the city, in small, medium, large order. A sheet is selectable
    /// only if one of these references it.
    /// </summary>
    List<Model.MstCityOrder> mstCityOrders = new List<Model.MstCityOrder>();

    TradeShipCityOrderDetailWidget orderDetailWidget;

    List<TradeShipCityOrderSheetElement> orderSheetElements = new List<TradeShipCityOrderSheetElement>();

    /// <summary>
    /// Set only when a sheet with a matching order is selected. Selecting a sheet without an order
    /// leaves the previous value, and it starts as null, which makes OnReceiveButton return early.
    /// </summary>
    Model.MstCityOrderSheet selectedCityOrderSheet;

    public void Initialize(TradeShipModel tradeShip, TradeShipCityModel city) {
        this.tradeShip = tradeShip;
        this.city = city;

        // A fresh detail widget is instantiated on every call; the previous one is destroyed first.
        if (orderDetailWidget != null) Destroy(orderDetailWidget.gameObject);
        orderDetailWidget = orderDetailWidgetPrefab.InstantiateTo<TradeShipCityOrderDetailWidget>(orderDetailWidgetRoot);

        // リストを確保する
        mstCityOrderSheets.Clear();
        mstCityOrders.Clear();

        Util.DeleteAllChildren(orderElementRoot.transform);
        orderSheetElements.Clear();

        mstCityOrderSheets =  Game.Mst.CityOrderSheets.Where(o => o.MstCity == city.MstCity).ToList();
        // Sorts ascending by Difficulty, e.g. difficulties 3, 1, 2 become 1, 2, 3, so First()
        // below picks the easiest sheet.
        mstCityOrderSheets.Sort((a,b)=> a.Difficulty - b.Difficulty);

        if(city.SmallMstOrder != null) mstCityOrders.Add(city.SmallMstOrder);
        if(city.MediumMstOrder != null) mstCityOrders.Add(city.MediumMstOrder);
        if(city.LargeMstOrder != null) mstCityOrders.Add(city.LargeMstOrder);

        mstCityOrderSheets.ForEach(o => {
			InstantiateElement(o);
		});

        orderElementRoot.Reposition();
        // First() needs at least one sheet for the city. The first sheet gets details only if an
        // order uses it; otherwise the widget shows dashes.
        SelectOrderSheet(mstCityOrderSheets.First());

        // With no orders at all, receiving is disabled; otherwise it is enabled.
        receiveButton.isEnabled = true;
        if(mstCityOrders.Count == 0) {
            receiveButton.isEnabled = false;
        }
    }

    private void InstantiateElement(Model.MstCityOrderSheet mstOrderSheet) {
        var orderSheetElement = oderSheetElementPrefab.InstantiateTo<TradeShipCityOrderSheetElement>(orderElementRoot.transform);

        // 対象の依頼が見つからない場合は null
        var targetOrder = mstCityOrders.Find(m => m.MstCityOrderSheet == mstOrderSheet);
        orderSheetElement.Initialize(city, mstOrderSheet, targetOrder, OnElementClick);
        orderSheetElements.Add( orderSheetElement );
    }

    public void OnElementClick(TradeShipCityOrderSheetElement orderSheetElement) {
        SelectOrderSheet(orderSheetElement.MstCityOrderSheet);
    }

    private void SelectOrderSheet(Model.MstCityOrderSheet sheet) {
        // A sheet without an order clears the detail widget but keeps the current highlight and
        // selectedCityOrderSheet unchanged.
        if(!mstCityOrders.Exists(o => o.MstCityOrderSheet == sheet)) {
            orderDetailWidget.Initialize(null, null);
            return;
        }
        selectedCityOrderSheet = sheet;

        foreach(var orderSheetElement in orderSheetElements) {
            orderSheetElement.Selection = orderSheetElement.MstCityOrderSheet == selectedCityOrderSheet;
        }

        // 防御的に一つしか見つからないのが前提とする
        var selectedMstCityOrder = mstCityOrders.Find(o => o.MstCityOrderSheet == selectedCityOrderSheet);
        orderDetailWidget.Initialize(selectedMstCityOrder, city);
	}

    void ShowReceivedContainers(Model.MstCityOrder mstCityOrder) {
        var cityOrderDetailWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<CityOrderDetailWindow>();
        cityOrderDetailWindow.Initialize(city, mstCityOrder);
    }

    public void OnReceiveButton() {
        if (selectedCityOrderSheet == null) {
            return;
        }

        // Checks run in the order money, free containers, dress code, and the first failing one
        // stops the receive. Only the first two show a message here.
        if (tradeShip.CurrentMoney < selectedCityOrderSheet.CompensationMoneyWithTrust(city)) {
            TradeConfirm.GenerateOK(Localization.Get("TradeShip.CityOrder.CompensationMoneyNotEnough"),
                AnimationRequest.Avatar.Unskillful());
            return;
        }

        if (tradeShip.EmptyContainerCount < selectedCityOrderSheet.RequiredFreeContainers) {
            TradeConfirm.GenerateOK(Localization.Get("TradeShip.CityOrder.FreeContainerSpaceNotEnough"));
            return;
        }

        if (!TradeDecorator.CheckDressCode(city)) {
            return;
        }

        // The confirmation is built inside the tutorial insert callback for the city order
        // category, and the order is looked up from the selected sheet when the callback runs.
        SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.TradeCityOrder, () => {
            var confirm = AttentionConfirmWindow.GenerateYesNo(
                Localization.Get("TradeShip.CityOrder.Receive.Confirm.Message"),
                Localization.Format("TradeShip.CityOrder.Receive.Confirm.SubMessage", selectedCityOrderSheet.CompensationMoneyWithTrust(city)),
                "AttentionSmallConfirmWindow");

            var mstCityOrder = mstCityOrders.Find(o => o.MstCityOrderSheet == selectedCityOrderSheet);
            confirm.onOK = window => {
                // When the receive call completes, the detail window opens for the received order;
                // the subscription is tied to this panel's lifetime.
                TradeManager.OrderController.Receive(mstCityOrder).Done(_ => {
                    ShowReceivedContainers(mstCityOrder);
                }).AddTo(this);
            };
        }, true);
    }
}

/*
 * Lets the player pick product containers on the trade ship and sell them for money. Initialize
 * creates an empty selection, fills a multi-column scroll list from the ship's containers and
 * updates the labels. Each row toggle updates the selection and recomputes the expected money. The
 * sell button validates the request, asks for confirmation, calls Sell, then clears the selection
 * and rebuilds the list.
 */
using System;
using UniLinq;
using UniRx;
using UnityEngine;


/// <summary>
/// 廃棄処理
/// </summary>
public class TradeShipContainerShopView : NavigationUI
{
    [SerializeField]
    private Prefab itemPrefab;
    
    [SerializeField]
    private UIMultiColumnRollScrollView scrollView;
    
    [SerializeField]
    private GameObject emptyLabel;

    [SerializeField]
    private UILabel freeSpaceLabel;

    [SerializeField]
    private UILabel tradeItemLabel;

    [SerializeField]
    private UILabel currentMoneyLabel;
    
    [SerializeField]
    private UILabel expectMoneyLabel;

    /// <summary>
    /// Created in Initialize and kept apart from the rows, so check states survive as scroll items
    /// are reused and refilled.
    /// </summary>
    private MultiSelector<TradeShipProductContainerModel> checkContainers;
    
    public void Initialize()
    {
        checkContainers = new MultiSelector<TradeShipProductContainerModel>();
        SetScrollViewItems();
        SetLabel();
    }

    private void SetLabel()
    {
        var ship = Game.User.TradeShip;
        freeSpaceLabel.text = ship.EmptyContainerCount.ToString();
        tradeItemLabel.text = ship.ProductContainers.Count.ToString();
        currentMoneyLabel.text = ship.CurrentMoney.ToString();
        // Expected money is current money plus each selected container's halved, floored local
        // price. With 1000 money and selections worth 125 and 80, this gives 1000 + 62 + 40 =
        // 1102.
        expectMoneyLabel.text = (ship.CurrentMoney + checkContainers.Selecteds.Sum(i => Mathf.FloorToInt(i.LocalPrice(ship.CurrentCity) / 2f)))
            .ToString();
    }

    private void SetScrollViewItems()
    {
        var containers = Game.User.TradeShip.ProductContainers;
        scrollView.gameObject.SetActive(true);
        emptyLabel.SetActive(false);
        // With no containers, only the empty label shows and the scroll view is never initialized.
        if (containers.IsEmpty())
        {
            emptyLabel.SetActive(true);
            scrollView.gameObject.SetActive(false);
            return;
        }

        Action<int, TradeShipContainerShopItem> action = (index, item) =>
        {
            // Each row is filled for its index, and its check state is restored from
            // checkContainers.
            item.Initialize(containers[index], checkContainers.IsSelected(containers[index]), OnClick);
        };
        scrollView.Initialize(containers.Count, itemPrefab.gameObject, 20, action);
    }

    private void OnClick(bool isCheck, TradeShipProductContainerModel container)
    {
        if (isCheck)
        {
            checkContainers.Select(container);
        }
        else
        {
            checkContainers.Unselect(container);
        }
        
        SetLabel();
    }
    
    public void OnSellButton()
    {
        var ship = Game.User.TradeShip;
        // The money cap is the ship's MaxDurability times the BaseEditMoneyRate setting. A sale is
        // refused when money is already at or above it.
        var maxValue = ship.MaxDurability * Game.Mst.TradeSetting.BaseEditMoneyRate;
        string message = null;

        if (checkContainers.Selecteds.Count <= 0)
        {
            message = Localization.Get("TradeShip.City.ContainerShop.NotSelectItem");
        }
        else if (ship.CurrentMoney >= maxValue)
        {
            message = Localization.Get("TradeShip.City.ContainerShop.MoneyLimit");
        }
        
        if (!string.IsNullOrEmpty(message))
        {
            TradeConfirm.GenerateOK(message, AnimationRequest.Avatar.Tired(null));
            return;
        }

        // The total is computed once before confirmation with the same halving and flooring as the
        // labels, and that total is sent to Sell.
        var sumPrice = checkContainers.Selecteds.Sum(i => Mathf.FloorToInt(i.LocalPrice(ship.CurrentCity) / 2f));
        var confirmWindow = ConfirmWindow.GenerateOKCancel(Localization.Get("TradeShip.City.ContainerShop.Confirmation"));
        confirmWindow.onOK = window =>
        {
            TradeManager.ShipContainerController.Sell(checkContainers.Selecteds, sumPrice)
                .WithLock()
                .Done(_ =>
                {
                    SingletonBehaviour<IconLauncher>.Instance.CreateFallMoneyIcon(Vector3.zero, sumPrice);
                    // The selection is cleared before the list is rebuilt, so the new rows start
                    // unchecked and the labels drop back to the current money.
                    checkContainers.UnselectAll();
                    SetScrollViewItems();
                    SetLabel();
                })
                .AddTo(this);
        };
    }

}

/*
 * Shows a trade offer as a scale. The city product's value sits on the left pan of a spawned
 * TradeBalancer, and the offered containers plus any money and crystal raises sit on the right.
 * Initialize must run first, because it stores the city and detail callback and creates the
 * balancer that SetValues writes to. The public SetValues turns a product, amount and container
 * list into values through TradeExchangeView and decides whether each side should read "?". It
 * then hands everything to the private overload, which moves the balancer, sets both labels and
 * colours the container label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TradeBalanceView : MonoBehaviour
{
    #region Inspecter

    [SerializeField]
    UILabel cityProductValueLabel;

    [SerializeField]
    UILabel contaiersValueLabel;

    [SerializeField]
    UIButton valueUpButton;

    [SerializeField]
    Transform blancerPosition;
    [SerializeField]
    Prefab tradeBalancerprefab;

    #endregion

    #region Private Members

    TradeBalancer balancer;

    TradeShipCityModel currentCity;
    Action onValueDetailButton;

    #endregion

    #region Public Methods

    /// <summary>
    /// 交換用
    /// </summary>
    /// <param name="currentCity"></param>
    /// <param name="onValueDetailButton"></param>
    public void Initialize(
        TradeShipCityModel currentCity,
        Action onValueDetailButton)
    {
        this.currentCity = currentCity;
        this.onValueDetailButton = onValueDetailButton;

        // A new balancer is created under blancerPosition on each call and starts with both pans
        // at 0.
        balancer = tradeBalancerprefab.InstantiateTo<TradeBalancer>(blancerPosition);

        balancer.Initialize(0, 0);
    }

    #endregion

    public void ResetValues()
    {
        // Clears the display with no product, amount zero, no containers and no raises; the
        // container sums are skipped and the product counts as known.
        SetValues(null, 0, null, 0, 0);
    }

    /// <summary>
    /// Any money raise counts as unknown, so this returns true whenever raisingMoneyValue is
    /// positive, even with no containers. Otherwise it depends on whether some container has an
    /// unknown price at this city, and a null list gives false.
    /// </summary>
    public bool IsUnknownFactorInContainer(
        TradeShipCityModel currentCity,
        List<TradeShipProductContainerModel> containers,
        int raisingMoneyValue,
        int raisingCrystalValue)
    {
        // 増額しているなら未知要素あり
        if (raisingMoneyValue > 0)
            return true;

        // 荷物に未知要素のあるものあり
        return containers != null && containers.Any(c => c.IsUnknownPrice(currentCity));
    }

    public void SetValues(
        Model.MstCityProduct cityProduct,
        int productAmount,
        List<TradeShipProductContainerModel> containers,
        int raisingMoneyValue,
        int raisingCrystalValue)
    {
        var productValue = TradeExchangeView.CalcProductValue(cityProduct, productAmount);

        int knownContainerValue = 0;
        int unknownContainerValue = 0;
        // With a null list both container values stay 0.
        if (containers != null)
        {
            knownContainerValue = TradeExchangeView.CalcContainerValueKnown(currentCity, containers);
            unknownContainerValue = TradeExchangeView.CalcContainerValueUnknown(currentCity, containers);
        }

        // The product reads unknown only when one is given and it is unknown at the city's current
        // friendship level; currentCity is read only in that case.
        bool isUnknownProduct = cityProduct != null && cityProduct.IsUnknown(currentCity.FriendshipLevel);
        bool isUnknownFactorInContainer = IsUnknownFactorInContainer(currentCity, containers, raisingMoneyValue, raisingCrystalValue);

        SetValues(
            knownContainerValue,
            unknownContainerValue,
            raisingMoneyValue,
            raisingCrystalValue,
            productValue,
            isUnknownProduct,
            isUnknownFactorInContainer);
    }

    void SetValues(
        int knownContainerValue,
        int unknownContainerValue,
        int raisingMoneyValue,
        int raisingCrystalValue,
        int productValue,
        bool isUnknownProduct,
        bool isUnknownFactorInContainer)
    {
        // 交換可能か取得
        var canExchange = TradeExchangeView.IsExchangeable(productValue, knownContainerValue + unknownContainerValue, raisingMoneyValue, raisingCrystalValue);

        // バランサ
        balancer.PutLeft(productValue);
        // The right pan carries every offered part, so known 100, unknown 20, money raise 30 and
        // crystal raise 50 put 200 on it.
        balancer.PutRight(knownContainerValue + unknownContainerValue + raisingMoneyValue + raisingCrystalValue);

        cityProductValueLabel.text = isUnknownProduct ? "?" : productValue.ToString();
        // When shown as a number, the label sums only the known container value and the crystal
        // raise, so it can differ from the right pan's total.
        contaiersValueLabel.text = isUnknownFactorInContainer ? "?" : (knownContainerValue + raisingCrystalValue).ToString();

        ChangeLabelColorByBalance(canExchange);
    }

    void ChangeLabelColorByBalance(bool canExchange)
    {
        // Red is the default; the label turns white only when IsExchangeable accepts the offer.
        contaiersValueLabel.color = Color.red;
        if (canExchange)
        {
            contaiersValueLabel.color = Color.white;
        }
    }

    #region Event Listner

    public void OnValueDetailButton()
    {
        // Invokes the callback stored by Initialize, so it needs Initialize to have run first.
        onValueDetailButton();
    }

    #endregion
}

/*
 * A window for raising a trade offer with extra money and crystals while a TradeBalanceView shows
 * how the offer compares. Initialize builds a new balance view, then sets up both raise pickers
 * around one shared onValueChanged closure. That closure converts money through the city and
 * crystals through TradeExchangeView, refreshes the balance, and enables OK only after an edit. OK
 * plays the raise effects with input locked, waits a second, returns both totals through the
 * callback and closes; Cancel closes without calling it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TradeExchangeValueRaiseWindow : WindowUI
{
    #region Inspecter
    [SerializeField]
    UIButton okButton;

    [SerializeField]
    Prefab balanceViewPrefab;
    [SerializeField]
    Transform balanceViewPosition;

    [SerializeField]
    TradeExchangeValueRaiseView moneyRaise;
    [SerializeField]
    TradeExchangeValueRaiseView crystalRaise;

    /// <summary>
    /// 1結晶がいくらかを表示する
    /// </summary>
    [SerializeField]
    UILabel oneCrystalValueLabel;
    #endregion

    #region Private Memvers
    /// <summary>
    /// Receives the final money and crystal totals, not the deltas.
    /// </summary>
    Action<int, int> OnOK;

    TradeShipModel tradeShip;
    #endregion

    #region Public Methods
    public void Initialize(
        TradeShipCityModel currentCity,
        Model.MstCityProduct mstCityProduct,
        int productAmount,
        List<TradeShipProductContainerModel> containers,
        int defaultMoney,
        int defaultCrystal,
        Action<int, int> OnOK)
    {
        this.OnOK = OnOK;

        tradeShip = Game.User.TradeShip;

        oneCrystalValueLabel.text = Localization.Format("TradeShip.Exchange.OneCrystalValue", Game.Mst.TradeSetting.CrystalLocalPrice);
        var balance = InitializeBalanceView(currentCity, containers, defaultMoney, defaultCrystal);

        Action onValueChanged = () =>
        {
            var money = moneyRaise.Amount;
            // Money is converted to a raise value by the city and crystals by TradeExchangeView
            // before either reaches the balance.
            var raisingValue = currentCity.GetMoneyRaisingValue(money);
            var addValue = TradeExchangeView.CalcRaisingValueByCrysral(crystalRaise.Amount);

            balance.SetValues(
                mstCityProduct,
                productAmount,
                containers,
                raisingValue,
                addValue);

            // OK stays disabled until at least one picker differs from its default.
            okButton.isEnabled = moneyRaise.IsEdited || crystalRaise.IsEdited;
        };

        moneyRaise.InitializeForMoney(tradeShip.CurrentMoney, defaultMoney, onValueChanged);

        // 交換可能結晶数 = (商品価値 - コンテナ価値) / 1結晶価値
        var productValue = TradeExchangeView.CalcProductValue(mstCityProduct, productAmount);
        var containerValue = TradeExchangeView.CalcContainerValue(currentCity, containers);
        // The default crystals are subtracted because the picker counts crystals beyond them. A
        // negative remainder is clamped to 0, so the crystal total can never rise above the
        // default.
        var exchangableAmount = TradeExchangeView.CalcExchangeableCrystalAmount(productValue, containerValue, currentCity.GetMoneyRaisingValue(defaultMoney)) - defaultCrystal;
        if (exchangableAmount < 0) exchangableAmount = 0;
        crystalRaise.InitializeForCrystal(Game.User.Crystal, defaultCrystal, exchangableAmount, onValueChanged);

        // Runs once so the balance and OK button match the defaults before any edit.
        onValueChanged();
    }


    TradeBalanceView InitializeBalanceView(
        TradeShipCityModel currentCity,
        List<TradeShipProductContainerModel> containers,
        int defaultMoney,
        int defaultCrystal)
    {
        // Clears any previous balance view so reinitializing does not stack them.
        Util.DeleteAllChildren(balanceViewPosition);
        var balance = Util.InstantiateTo<TradeBalanceView>(balanceViewPosition.gameObject, balanceViewPrefab);
        balance.Initialize(
            currentCity,
            () => // On Detail value button
            {
                var detail = SingletonBehaviour<UIManager>.Instance.PresentUI<TradeValueDetailWindow>();
                // The detail window reads both amounts at click time, so it reflects the current
                // edits.
                detail.Initialize(currentCity, containers, moneyRaise.Amount, crystalRaise.Amount);
            });

        return balance;
    }

    #endregion

    #region Private Methods
    IEnumerator OkEffectRoutine()
    {
        // Input is locked while the effects play and unlocked just before the callback.
        IngameController.Instance.LockInput();
        if (moneyRaise.IsEdited)
        {
            moneyRaise.EmitEffectWithAnime();
        }

        if (crystalRaise.IsEdited)
        {
            crystalRaise.EmitEffectWithAnime();
        }

        // WaitForSeconds uses scaled time, so the pause follows Time.timeScale.
        yield return new WaitForSeconds(1);

        IngameController.Instance.UnlockInput();
        // Totals are passed in money, crystal order, matching the Action<int, int> given to
        // Initialize.
        OnOK(moneyRaise.Amount, crystalRaise.Amount);
        Close();
    }
    #endregion

    #region Event Listner

    public void OnOkButton()
    {
        StartCoroutine(OkEffectRoutine());
    }

    public void OnCancelButton()
    {
        Close();
    }
    #endregion

}

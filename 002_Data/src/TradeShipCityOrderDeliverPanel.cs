/*
 * Panel for delivering an accepted city order. Initialize fills the reward and product widgets and
 * keeps a countdown label subscribed to the order's ending timer for the panel's lifetime. The
 * deliver button checks the ship's product containers against the order. If they cover it, the
 * plain deliver request runs; otherwise a dialog lists the shortfall with its crystal cost and, on
 * OK, the crystal delivery request runs. Success starts the order-success sequence, and a conflict
 * message is shown in an OK dialog.
 */
using System.Collections.Generic;
using Model;
using UniRx;
using UnityEngine;

public class TradeShipCityOrderDeliverPanel : MonoBehaviour
{
    [SerializeField]
    private TradeShipCityOrderRewardWidget cityOrderReward;

    [SerializeField]
    private TradeShipCityOrderProductWidget products;

    [SerializeField]
    private UILabel secondsUntilEndLabel;

    private TradeShipCityModel receivedCity;

    private TradeShipCityOrderModel cityOrder;

    /// <summary>
    /// Must run before the deliver button is used, since OnDeliverButton and the success sequence
    /// read the stored order and city.
    /// </summary>
    public void Initialize(TradeShipCityModel receivedCity, TradeShipCityOrderModel cityOrder)
    {
        this.receivedCity = receivedCity;
        this.cityOrder = cityOrder;
        var mstCityOrder = cityOrder.MstCityOrder;

        cityOrderReward.Initialize(receivedCity, mstCityOrder.MstCityOrderSheet);

        products.Initialize(mstCityOrder);

        // 表示タイマ
        cityOrder.EndingTimer
            .Subscribe(ApplySecondsUntilEndLabel)
            .AddTo(this);
    }

    /// <summary>
    /// Receives the remaining seconds from the order's timer on every tick and formats them into
    /// the localized countdown text.
    /// </summary>
    private void ApplySecondsUntilEndLabel(int seconds)
    {
        secondsUntilEndLabel.text = Localization.Format("TradeShip.CityOrder.SecondsUntilEnd", TradeDecorator.GetTradeTimeText(seconds));
    }

    public void OnDeliverButton()
    {
        List<TradeShipProductContainerModel> productContainers = Game.User.TradeShip.ProductContainers;

        bool isEnoughOrderProducts = cityOrder.MstCityOrder.IsEnoughOrderProducts(productContainers);

        if (isEnoughOrderProducts)
        {
            //在庫がクエストの条件のものが足りている時
            DeliverFlow();
        }
        else
        {
            //在庫が不足するとき
            DeliverWithCrystalFlow();
        }
    }

    private void DeliverFlow()
    {
        // AddTo(this) ties the request to this component's lifetime, so it is disposed together
        // with the panel.
        TradeManager.OrderController.Deliver()
            .Done(_ => { ShowSuccessEffect(cityOrder, receivedCity); })
            .Conflict(OnConflict)
            .AddTo(this);
    }

    private void DeliverWithCrystalFlow()
    {
        // 在庫が起こすから、アイテムから不足分の要請を抜き出す処理
        List<TradeShipProductContainerModel> productContainers = Game.User.TradeShip.ProductContainers;

        // 不足分のアイテム要請抜き出す
        Dictionary<MstCityOrderRequest, int> pickedUpShortageRequests = cityOrder.MstCityOrder.PickUpShortageRequests(productContainers);
        // 不足分の個数
        int calcShortageCrystal = cityOrder.MstCityOrder.CalcShortageCrystal(pickedUpShortageRequests);
        // クリスタル確認
        var crystalRequest = new CrystalRequest(Game.User, calcShortageCrystal);
        // UIの生成
        ShortageOrderDialog shortageOrderDialog = ShortageOrderDialog.GenerateYesNo(pickedUpShortageRequests);
        // The crystal request is attached to the dialog but executed only inside the success
        // handler below, so crystals are deducted locally only after the server accepts the
        // delivery.
        shortageOrderDialog.CrystalRequest = crystalRequest;
        shortageOrderDialog.onOK = _ =>
        {
            // An existing order-failure sequence is treated as the order having run out of time,
            // so the time-over message is shown and no request is sent.
            if (SingletonBehaviour<SequenceManager>.Instance.Exists<SequenceOrderFailure>())
            {
                ConfirmWindow.GenerateOK(Localization.Get("TradeShip.CityOrder.TimeOver"));
                return;
            }
            // 通信
            TradeManager.OrderController.DeliverWithCrystal()
                .Done(__ =>
                {
                    // ここでクリスタルを減らす
                    crystalRequest.Execute();
                })
                .Done(__ =>
                {
                    ShowSuccessEffect(cityOrder, receivedCity);
                })
                .Conflict(OnConflict)
                .AddTo(this);
        };
    }

    private void OnConflict(string msg)
    {
        ConfirmWindow.GenerateOK(msg);
    }

    /// <summary>
    /// The city passed in is the one captured at Initialize, so the sequence gets the city as it
    /// was when the panel was set up.
    /// </summary>
    private void ShowSuccessEffect(TradeShipCityOrderModel cityOrder, TradeShipCityModel oldCity)
    {
        // The sequence is generated and given its parameters before StartSequence, so it has the
        // order and city when it begins. The completion callback does nothing.
        SequenceOrderSuccess tradeShipSuccess = SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceOrderSuccess>(false);
        tradeShipSuccess.SetParameters(cityOrder, oldCity);
        SingletonBehaviour<SequenceManager>.Instance.StartSequence(() =>
        {
        });
    }
}

/*
 * Follows the trade ship's current city order and schedules a failure sequence for it, and
 * forwards order popup, receipt and delivery requests to the user's order action. Each order that
 * arrives through CityOrder gets a subscription to its EndingTimer. When that timer completes, a
 * SequenceOrderFailure is generated right away but started only once the in-game state or the
 * trade state allows it. Every subscription and returned promise is added to one
 * CompositeDisposable, so OnDestroy ends all of them together.
 */
using System;
using System.Linq;
using Model;
using UniRx;

/// <summary>
/// 交易船の注文システムのコントローラー
/// </summary>
public class TradeOrderController
{
    /// <summary>
    /// Holds the CityOrder subscription, each order watch, each pending start trigger and the
    /// action promises, so one Dispose ends them all.
    /// </summary>
    private CompositeDisposable _disposalble;

    //プレイヤー
    private UserModel _user;

    //注文の失敗を監視するオブザーバー
    private IDisposable _orderObserver;

    public TradeOrderController(UserModel user)
    {
        _disposalble = new CompositeDisposable();
        _user = user;
        // Each order emitted by CityOrder goes to CreateOrderObserver, including a null order,
        // which stops the current watch.
        user.TradeShip.CityOrder.Subscribe(order =>
        {
            CreateOrderObserver(order);
        }).AddTo(_disposalble);
    }
    /// <summary>
    /// 注文ポップアップ表示処理(港届いて初回のみ抽選)
    /// </summary>
    /// <returns></returns>
    public UniPromise.Promise<Unit> PrepareOrder()
    {
        // When the current city's order was already drawn or the ship is at home, this returns a
        // promise that is already resolved, so callers can chain on it without showing the popup.
        if (_user.TradeShip.CurrentCity.OrderDrawn || _user.TradeShip.IsHome)
        {
            return new UniPromise.ResolvedPromise<Unit>(Unit.Default);
        }

        // Show is not wrapped in WithLock, unlike the receive and deliver calls below.
        var promise = _user.TradeShipOrderAction
            .Show()
            .AddTo(_disposalble);
        return promise;

    }

    /// <summary>
    /// 街に届いた注文を受け取る
    /// </summary>
    /// <param name="mstCityOrder"></param>
    /// <returns></returns>
    public UniPromise.Promise<Unit> Receive(MstCityOrder mstCityOrder)
    {
        // The promise is added to the shared disposable, so destroying the controller also
        // disposes a receipt that is still pending.
        var promise = _user.TradeShipOrderAction
          .Receive(mstCityOrder)
          .WithLock()
          .AddTo(_disposalble);

        return promise;
    }

    /// <summary>
    /// 品物を納品
    /// </summary>
    /// <returns></returns>
    public UniPromise.Promise<Unit> Deliver()
    {
        var promise = _user.TradeShipOrderAction
            .Deliver()
            .WithLock()
            .AddTo(_disposalble);

        return promise;
    }

    /// <summary>
    /// 品物を水晶を消費して納品
    /// </summary>
    /// <returns></returns>
    public UniPromise.Promise<Unit> DeliverWithCrystal()
    {
        // Same flow as Deliver, but through the crystal-paying action.
        var promise = _user.TradeShipOrderAction
            .DeliverWithCrystal()
            .WithLock()
            .AddTo(_disposalble);

        return promise;
    }

    //受け取っている依頼の失敗を監視するオブザーバー作成
    //依頼を受け取るたびに作成必要
    private void CreateOrderObserver(TradeShipCityOrderModel cityOrder)
    {
        //もし交易船に依頼を受け取っていないなら失敗オブサーバーを削除
        if (cityOrder == null)
        {
            // With no order held, any existing watch is disposed and cleared, so no failure
            // sequence fires for an order that is gone.
            if (_orderObserver != null)
            {
                _orderObserver.Dispose();
                _orderObserver = null;
            }
            return;
        }

        //受け取った港をを保持
        var oldReceivedCity = cityOrder.ReceivedCity;

        //失敗したら演出を呼び出す
        _orderObserver = cityOrder.EndingTimer
            .Subscribe(_ => { }, () => { OnOrderFail(cityOrder, oldReceivedCity); })
            .AddTo(_disposalble);
    }
    /// <summary>
    /// 納品依頼失敗演出呼び出す処理
    /// </summary>
    /// <param name="cityOrder"></param>
    /// <param name="oldReceivedCity"></param>
    void OnOrderFail(TradeShipCityOrderModel cityOrder, TradeShipCityModel oldReceivedCity)
    {
        // The sequence is generated and given its parameters immediately, but it does not run
        // until StartSequence is called below.
        var order = SequenceManager.Instance.Generate<SequenceOrderFailure>();
        order.SetParameters(cityOrder, oldReceivedCity);

        UnityEngine.Debug.Log("registed OrderFailureEvent from controller");

        var isNormalObservable =
            IngameController.Instance.ReactiveState
                .Where(state => state == IngameController.SceneState.State.Normal)
                .Select(_ => Unit.Default);

        var isNormalTradeObservable =
            TradeManager.State.IsNormal
                .Where(flag => flag == true)
                .Select(_ => Unit.Default);

        var isCityMenuPopupObservable =
            TradeManager.State.IsCityMenuPopupable
                .Where(flag => flag == true)
                .Select(_ => Unit.Default);

        // Any of the three conditions can trigger the start: a Normal scene state, IsNormal
        // turning true, or IsCityMenuPopupable turning true. Take(1) lets only the first match
        // call StartSequence, once, and then ends the subscription.
        isNormalObservable.Merge(isNormalTradeObservable, isCityMenuPopupObservable)
            .Take(1)
            .Subscribe(state =>
            {
                SequenceManager.Instance.StartSequence();
                UnityEngine.Debug.Log("fired StartSequence() from controller");
            })
            .AddTo(_disposalble);

    }

    public void OnDestroy()
    {
        // After this the controller cannot be used again, because UniRx disposes anything added to
        // a CompositeDisposable that is already disposed.
        _disposalble.Dispose();
    }
}

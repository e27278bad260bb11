/*
 * Forwards trade ship actions to the user's ship action, and exposes the ship's fuel, durability,
 * voyaging flag and avatar containers as reactive properties. The actions include naming,
 * destination, money, fuel, upgrades, retirement, city repair and the tutorial. Each action is
 * wrapped in WithLock and bound to TradeManager.Instance. The reactive properties are built in
 * Initialize by polling the ship every frame, and they stay null until Initialize runs. After a
 * successful retirement, the voyage state is reset or cleared through the voyage controller.
 */
using System;
using Model;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using System.Linq;

public class TradeShipController
{
    /// <summary>
    /// These three properties are filled in by polling in CreateReactiveProperty, not by model
    /// events.
    /// </summary>
    public IReadOnlyReactiveProperty<int> ReactiveDurability;
    public IReadOnlyReactiveProperty<int> ReactiveFuel;
    public IReadOnlyReactiveProperty<bool> ReactiveIsVoyaging;

    //追加・船からおろすボタンを押した時にまとめて再描画を行わせないために変数化して監視
    ReactiveProperty<List<TradeShipAvatarContainerModel>> reactiveAvatarContainers;
    /// <summary>
    /// Read-only view, so only the per-frame check below writes to the list property.
    /// </summary>
    public IReadOnlyReactiveProperty<List<TradeShipAvatarContainerModel>> ReactiveAvatarContainers => reactiveAvatarContainers;

    UserModel _user;
    TradeShipModel _tradeShip;

    public void Initialize(UserModel user)
    {
        _user = user;
        _tradeShip = user.TradeShip;

        CreateReactiveProperty();
    }

    /// <summary>
    /// 交易船の名前変更
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public UniPromise.Promise<TradeShipModel> ChangeName(string name)
    {
        // Maps the Unit result to the ship model, so callers receive the renamed ship.
        return _user.TradeShipAction
            .ChangeName(name)
            .WithLock()
            .Select(_ =>_tradeShip)
            .AddTo(TradeManager.Instance);
    }

    /// <summary>
    /// 交易船の行き先を決定する
    /// </summary>
    /// <param name="mstCity"></param>
    /// <returns></returns>
    public UniPromise.Promise<Unit> SelectDestination(MstCity mstCity)
    {
        return _user.TradeShipAction
            .SelectDestination(mstCity)
            .WithLock()
            .AddTo(TradeManager.Instance);
    }

    /// <summary>
    /// 金額を直接調整する(バグったらしか使わない)
    /// </summary>
    /// <param name="money"></param>
    /// <returns></returns>
    public UniPromise.Promise<Unit> EditMoney(int money)
    {
        return _user.TradeShipAction
            .EditMoney(money)
            .WithLock()
            .AddTo(TradeManager.Instance);
    }

    /// <summary>
    /// 燃料コンテナを外して燃料を活性化
    /// </summary>
    /// <param name="coalAmount"></param>
    /// <param name="refinedCoalAmount"></param>
    /// <param name="crystalAmount"></param>
    /// <param name="useContainer"></param>
    /// <returns></returns>
    public UniPromise.Promise<Unit> ChargeFuelInCity(int coalAmount, int refinedCoalAmount, int crystalAmount, bool useContainer)
    {
        // All four values are forwarded unchanged, and useContainer tells the action whether fuel
        // containers are used.
        return _user.TradeShipAction
            .ChargeFuel(coalAmount, refinedCoalAmount, crystalAmount, useContainer)
            .WithLock()
            .AddTo(TradeManager.Instance);
    }

    /// <summary>
    /// アップグレードする
    /// </summary>
    /// <returns></returns>
    public UniPromise.Promise<Unit> Upgrade(UpgradeCategory category)
    {
        return _user.TradeShipAction
            .Upgrade(category)
            .WithLock()
            .AddTo(TradeManager.Instance);
    }

    /// <summary>
    /// 水晶を使ってアップグレードする
    /// </summary>
    /// <param name="category"></param>
    /// <returns></returns>
    public UniPromise.Promise<Unit> UpgradeWithCrystal(UpgradeCategory category)
    {
        return _user.TradeShipAction
            .UpgradeWithCrystal(category)
            .WithLock()
            .AddTo(TradeManager.Instance);
    }

    /// <summary>
    /// 交易船拡張資料と交易船拡張資料・×を交換する
    /// </summary>
    /// <param name="mstItem"></param>
    /// <param name="requireAmount"></param>
    /// <returns></returns>
    public UniPromise.Promise<Unit> UpgradeItemVend(MstItem mstItem, int requireAmount)
    {
        return _user.TradeShipAction
            .UpgradeItemVend(mstItem, requireAmount)
            .WithLock()
            .AddTo(TradeManager.Instance);
    }

    /// <summary>
    /// 引退する
    /// </summary>
    /// <returns></returns>
    public UniPromise.Promise<Unit> RetireInCity()
    {
        return _user.TradeShipAction
            .Retire()
            .WithLock()
            .Done(_ =>
            {
                // After a successful retirement in a city, the voyage controller is reset for this
                // user.
                TradeManager.VoyageController.Reset(_user);
            })
            .AddTo(TradeManager.Instance);
    }

    public UniPromise.Promise<Unit> RetireCompleteWithCrystal()
    {
        return _user.TradeShipAction
            .RetireCompleteWithCrystal()
            .WithLock()
            .Done(_ =>
            {
                // The crystal path clears the voyage and notifies, instead of resetting it.
                TradeManager.VoyageController.ClearVoyageAndNotify();
            })
            .AddTo(TradeManager.Instance);
    }

    /// <summary>
    /// 港で応急修理
    /// </summary>
    /// <returns></returns>
    public UniPromise.Promise<Unit> CityRepair(bool withCrystal)
    {
        // The withCrystal flag chooses the payment, so one method serves both ways of paying.
        return _user.TradeShipAction
            .CityRepair(withCrystal)
            .WithLock()
            .AddTo(TradeManager.Instance);
    }

    public UniPromise.Promise<Unit> TutorialDone()
    {
        return _user.TradeShipAction
                    .TutorialDone()
                    .WithLock()
                    .AddTo(TradeManager.Instance);
    }

    void CreateReactiveProperty()
    {
        // ObserveEveryValueChanged compares the value once per frame and emits only when it
        // differs, so the property lags a change by at most one frame.
        ReactiveFuel = _tradeShip
                .ObserveEveryValueChanged(x => x.CurrentFuel)
                .ToReadOnlyReactiveProperty()
                .AddTo(TradeManager.Instance);

        ReactiveDurability = _tradeShip
                .ObserveEveryValueChanged(x => x.CurrentDurability)
                .ToReadOnlyReactiveProperty()
                .AddTo(TradeManager.Instance);
        
        ReactiveIsVoyaging = _tradeShip
                .ObserveEveryValueChanged(x => x.IsVoyaging)
                .ToReadOnlyReactiveProperty()
                .AddTo(TradeManager.Instance);

        //リアクティブプロパティ作成
        reactiveAvatarContainers =
            new ReactiveProperty<List<TradeShipAvatarContainerModel>>(_tradeShip.AvatarContainers);

        //毎フレーム監視して変更があったら書き換える
        Observable.EveryUpdate().Where(_ => 
        !reactiveAvatarContainers.Value.SequenceEqual(_tradeShip.AvatarContainers))
                    .Subscribe(_ =>
                    {
                        // The ship's current list is assigned, so subscribers get one notification
                        // on each frame where the contents differ.
                        reactiveAvatarContainers.Value = _tradeShip.AvatarContainers;
                    })
                .AddTo(TradeManager.Instance);
    }

}

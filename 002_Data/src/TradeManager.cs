/*
 * Holds the shared trade subsystems in static fields, reached through static properties. Awake
 * records the component as Instance. Initialize always sets up the trade ship harbor, and only for
 * the home case builds the controllers, state machine, tutorial and BGM, then watches avatar
 * deletion. Order matters: TradeBGM's constructor reads State and Instance, so state is created
 * before bgm and Awake must already have run. OnDestroy releases the statics only from the
 * instance that built them.
 */
using System;
using Model;
using UniLinq;
using UnityEngine;
using UniRx;


/// <summary>
/// 交易概要
/// アプローチ航路、交易航路で共通で使う
/// </summary>
public class TradeManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the most recently awoken component is the one returned.
    /// </summary>
    public static TradeManager Instance { get; private set; }
    public static TradeShipController ShipController { get { return tradeShipController; } }
    public static TradeMessageNotifier MessageNotifier { get { return tradeMessageNotifier; } }
    public static TradeVoyageController VoyageController { get { return tradeVoyageController; } }
    public static TradeRepairController RepairController { get { return tradeRepairController; } }
    public static TradeShipContainerController ShipContainerController { get { return tradeShipContainerController; } }
    public static TradeOrderController OrderController { get { return tradeOrderController; } }
    public static TradeCityController CityController { get { return tradeCityController; } }
    public static TradeState State { get { return state; } }
    public static TradeTutorial Tutorial { get { return tutorial; } }
    public static TradeBGM BGM { get { return bgm; } }

    /// <summary>
    /// These are static, so a later home Initialize on any instance replaces the objects every
    /// caller sees.
    /// </summary>
    private static TradeShipController tradeShipController;
    private static TradeMessageNotifier tradeMessageNotifier;
    private static TradeVoyageController tradeVoyageController;
    private static TradeRepairController tradeRepairController;
    private static TradeShipContainerController tradeShipContainerController;
    private static TradeOrderController tradeOrderController;
    private static TradeCityController tradeCityController;
    private static TradeState state;
    private static TradeTutorial tutorial;
    private static TradeBGM bgm;
    /// <summary>
    /// Set only by a home Initialize. It lets OnDestroy skip releasing statics that this instance
    /// did not create.
    /// </summary>
    private bool isHomeInitialized;

    private void Awake()
    {
        Instance = this;
    }

    public void Initialize(UserModel user, bool isHome)
    {
        // 交易船ハーバー
        FarmRoot.FixedObjects.GetTradeShipHarbor().Initialize(user, isHome);
        // A non-home call stops after the harbor, leaving the static properties as they were,
        // possibly null.
        if(!isHome) return;
        isHomeInitialized = true;

        tradeShipController = new TradeShipController();
        // The property getters return the fields just assigned, so the new object is the one
        // initialized here.
        ShipController.Initialize(user);

        // 交易お知らせ係
        tradeMessageNotifier = new TradeMessageNotifier();
        MessageNotifier.Initialize(user);

        // 交易船データ
        tradeVoyageController = new TradeVoyageController();
        VoyageController.Initialize(user);

        // 交易船修理
        tradeRepairController = new TradeRepairController();
        RepairController.Initialize(user);

        // 船格納数管理
        tradeShipContainerController = new TradeShipContainerController();
        ShipContainerController.Initialize(user);

        // 次の交易のために
        tradeOrderController = new TradeOrderController(user);

        // 交易都市
        tradeCityController = new TradeCityController(user);
        
        // ステートマシン
        state = new TradeState();

        // チュートリアル
        tutorial = new TradeTutorial();

        // BGM
        bgm = new TradeBGM();

        // The subscription is added to this component, so it ends when this component is
        // destroyed.
        ObserveTradeEvent();


        TradeTutorial.ForceSelectedTab = null;
    }

    /// <summary>
    /// 交易に影響しうるイベントを監視する
    /// </summary>
    public void ObserveTradeEvent()
    {
        // アバター削除時
        SingletonBehaviour<AvatarManager>.Instance.OnDeleteObservable
			.Subscribe(OnAvatarDeleted)
            .AddTo(this);
    }

    /// <summary>
    /// Removes the deleted avatar's container from the user's trade ship so it no longer counts
    /// toward the ship's crew.
    /// </summary>
    private void OnAvatarDeleted(AvatarModel retireAvatar)
    {
        Game.User.TradeShipContainerAction.DeleteAvatarContainer(retireAvatar);
    }

    /// <summary>
    /// ホーム画面の都市ボートから交易モードの開始
    /// </summary>
    public static void LaunchTradeMode()
    {
        //  ストーリー中はアバターの入れ替えチェックを行わない
        SingletonBehaviour<AvatarEventChecker>.Instance.CheckTradeEvent(_ => {
            var window = SingletonBehaviour<UIManager>.Instance.PresentUI<TradeWindow>();
            window.Initialize();
        });
    }

    private void OnDestroy()
    {
        // Only the instance that set up the static controllers releases them.
        if(!isHomeInitialized) return;
        VoyageController.OnDestroy();
        RepairController.OnDestroy();
        OrderController.OnDestroy();
        state.Dispose();
        tutorial.Dispose();
    }
}

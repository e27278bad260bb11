/*
 * Manages the trade ship's repair. Initialize either completes a finished repair at once or
 * subscribes to the running repair timer. Repair requests make the same choice after their action
 * resolves. When the timer completes, the timer subscriptions are cleared and the completion
 * action runs, and its success posts the repair-complete message. Timer subscriptions live in a
 * disposer that is cleared and reused, while action promises are tied to TradeManager.Instance.
 * Initialize must run before any other member.
 */
using System.Collections.Generic;
using UniRx;

public class TradeRepairController
{
    /// <summary>
    /// 修理完了までのタイマー
    /// </summary>
    public RemainingCounter RepairCounter => _tradeShipRepairCounter;
    /// <summary>
    /// Replaced with a new counter each time a repair observer is created, and null before the
    /// first one.
    /// </summary>
    private RemainingCounter _tradeShipRepairCounter;

    /// <summary>
    /// Holds only repair-timer subscriptions. It is cleared rather than disposed, so it can accept
    /// the next observer.
    /// </summary>
    CompositeDisposable _timerDisposer;
    UserModel _user;
    TradeShipModel _tradeShip;

    public void Initialize(UserModel user)
    {
        _timerDisposer = new CompositeDisposable();

        _user = user;
        _tradeShip = user.TradeShip;

        //ゲームを開始した時に修理完了しているなら完了処理を走らせる
        if (_tradeShip.IsRepairCompleteReady)
        {
            // A repair that was already ready when the game started is completed at once, with no
            // timer.
            RepairComplete();
        }
        //そうでないならオブザーバー作成
        else
        {
            // CreateRepairObserver does nothing when no repair is running.
            CreateRepairObserver();
        }
    }

    /// <summary>
    /// 交易船の修理を依頼する
    /// </summary>
    /// <param name="assignAvatarIds"></param>
    public UniPromise.Promise<Unit> RepairShip(List<int> assignAvatarIds)
    {
        return _user.TradeShipRepairAction
            .CreateRepair(assignAvatarIds)
            .WithLock()
            .Done(_ =>
            {
                //作成した時終了フラグが経っていたら演出に入れる
                if (_tradeShip.IsRepairCompleteReady)
                {
                    OnRepairCompleted();
                    return;
                }

                CreateRepairObserver();
            })
            .AddTo(TradeManager.Instance);
    }

    /// <summary>
    /// 交易船の修理を依頼する
    /// </summary>
    /// <param name="assignAvatarIds"></param>
    public UniPromise.Promise<Unit> RepairShipAddAvatars(List<int> assignAvatarIds)
    {
        return _user.TradeShipRepairAction
            .RepairAddAvatar(assignAvatarIds)
            .WithLock()
            .Done(_ =>
            {
                // The old timer subscription is cleared first, so only the observer created below
                // remains after avatars are added.
                ClearRepairObserver();

                //作成した時終了フラグが経っていたら演出に入れる
                if (_tradeShip.IsRepairCompleteReady)
                {
                    OnRepairCompleted();
                    return;
                }

                //もし完了ボタンを押せないならオブザーバー作成
                CreateRepairObserver();
            })
            .AddTo(TradeManager.Instance);
    }

    /// <summary>
    /// 修理を完了する
    /// </summary>
    void RepairComplete()
    {
        // This call is neither locked nor returned. It is used at startup and when the timer
        // completes.
        _user.TradeShipAction.RepairComplete()
            .Done(_ =>
            {
                RepairCompleteAction();
            } )
            .AddTo(TradeManager.Instance);
    }

    /// <summary>
    /// 水晶を支払って修理を完了する
    /// </summary>
    /// <returns></returns>
    public UniPromise.Promise<Unit> RepairCompleteWithCrystal()
    {
        // The timer is cleared before paying, so a running timer cannot also start the normal
        // completion path.
        ClearRepairObserver();
        return _user.TradeShipAction.RepairCompleteWithCrystal()
            .WithLock()
            .Done(_ =>
            {
                RepairCompleteAction();
            })
            .AddTo(TradeManager.Instance);
    }

    /// <summary>
    /// 修理完了監視オブザーバー登録
    /// </summary>
    void CreateRepairObserver()
    {
        //修理中じゃない場合は作成しない
        if (!_tradeShip.IsRepairing.Value)
        {
            return;
        }

        UnityEngine.Debug.Log("<color=orange>修理完了までのタイマーを作成</color>");

        _tradeShipRepairCounter = new RemainingCounter();
        // The counter spans the repair's StartAt to EndAt.
        RepairCounter.Initialize(_tradeShip.Repair.StartAt, _tradeShip.Repair.EndAt);

        // Each tick calls OnRepairUpdate, which does nothing. When the timer stream completes,
        // OnRepairCompleted clears the subscription and runs the completion.
        _tradeShip.Repair.RepairingTimer.Subscribe(
                        _ => { OnRepairUpdate(); },
                        () =>
                        {
                            OnRepairCompleted();
                        })
            .AddTo(_timerDisposer);
    }
    public void ClearRepairObserver()
    {
        // This guard covers calls made before Initialize has created the disposer.
        if (_timerDisposer != null)
        {
            _timerDisposer.Clear();
        }
    }
    void OnRepairUpdate()
    {
    }

    void OnRepairCompleted()
    {
        UnityEngine.Debug.Log("<b><color=red>修理完了！</color></b>");
        ClearRepairObserver();
        RepairComplete();
    }

    /// <summary>
    /// 修理完了時のアクション
    /// </summary>
    void RepairCompleteAction()
    {
        // 船を回復させたメッセージを表示
        TradeManager.MessageNotifier.CreateMessage(TradeMessageType.RepairShipComplete);
    }

    public void OnDestroy()
    {
        // Only timer subscriptions are cleared here. Promises tied to TradeManager.Instance are
        // not affected.
        ClearRepairObserver();
    }
}

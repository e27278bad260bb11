/*
 * Station for the business event; it owns the train. Initialize spawns the train, then uses the
 * saved business state to restore dispatched requests and restart the return timer, or to load
 * rewards and show a plate when only the display period remains. Taps are routed by event phase
 * and business state to the business, situation or rewards window, or to trophy collection; train
 * movement messages take priority. While dispatched, a RemainingCounter and, on the home field, a
 * polling coroutine both lead to OnComebackTime, which brings the train back and stops both.
 * Layout editing tears down the train and timers, then rebuilds them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using Con = UniRx.Observable;
using Data;

public class Station : BusinessBase, ILayoutBehaviour
{
    [SerializeField]
    private PrefabUV trainPrefabUV;

    /// <summary>
    /// Built by CreateTrain; its taps return through OnTappedEvent and its business finish calls
    /// FinishBusiness.
    /// </summary>
    private Train train;

    /// <summary>
    /// One BusinessWindow reference shared by the business, situation and rewards views; while it
    /// is set, the Open methods and tap handlers return early.
    /// </summary>
    private BusinessWindow window;

    /// <summary>
    /// Current return timer; SetRemainingTimer stops and replaces it so only one is running.
    /// </summary>
    private RemainingCounter remainingCounter = null;

    /// <summary>
    /// Kept so polling can be stopped before a restart, on return, or during layout editing.
    /// </summary>
    private Coroutine pollingCoroutine = null;

    private MessagePlate plate;

    /// <summary>
    /// Reads IngameController.Instance.Business, so the business model must be loaded before this
    /// is called.
    /// </summary>
    public void Initialize()
    {
        if (!EvtBusiness.Exist) return;

        BusinessModel business = IngameController.Instance.Business;

        CreateTrain(business);

        // A dispatched business resumes its requests and a timer toward endAt; when endAt has no
        // value the timer gets default(GameTime).
        if (business.state == BusinessModel.State.Dispatched)
        {
            BusinessManager.Instance.RestoreFromStation(business.UniteRequests);
            this.SetRemainingTimer(business.endAt.GetValueOrDefault());
        }
        else if (business.state == BusinessModel.State.Ready &&
                 EvtBusiness.Current.IsActive)
        {
            // A ready business restores its requests only while the event is active.
            BusinessManager.Instance.RestoreFromStation(business.UniteRequests);
        }

        // After the end but within the display period, rewards are checked to show or close the
        // message plate.
        if (!EvtBusiness.Current.IsActive && EvtBusiness.Current.IsDisplay)
        {
            this.LoadRewardModel();
        }
    }

    protected override void OnTapAfterStartAt(bool isHome)
    {
        // An open window, or a train still arriving or waiting for avatars, blocks the tap.
        if (this.window != null)
        {
            return;
        }
        if (this.NoticeTrainMessage())
        {
            return;
        }

        BusinessModel business = IngameController.Instance.Business;
        if (isHome)
        {
            // A completed business skips the tutorials and collects a trophy right away.
            if (business.state == BusinessModel.State.Completed)
            {
                this.AfterStartFlowCompleted();
            }
            else
            {
                // The state is read when the callback runs, after the tutorials, and the train's
                // shine is cleared first.
                this.InsertTutorial(() =>
                {
                    this.train.Shine(false);
                    if (business.state == BusinessModel.State.Dispatched)
                    {
                        this.AfterStartFlowDispatched();
                    }
                    else 
                    {
                        this.AfterStartFlowReadyOrFinished(business);
                    }
                });
            }
        }
        else
        {
            // On another player's field the tutorials still run first; with nothing dispatching,
            // only a message follows.
            if (!business.IsDispatching)
            {
                this.InsertTutorial(() =>
                {
                    NoticeFieldMessage(Localization.Get("Station.InNeighborField.NothingDispatchingMessage"));
                });
            }
            else
            {
                this.InsertTutorial(() =>
                {
                    this.train.Shine(false);
                    if (business.state == BusinessModel.State.Dispatched)
                    {
                        this.AfterStartFlowDispatched();
                    }
                    else 
                    {
                        this.AfterStartFlowReadyOrFinished(business);
                    }
                });
            }
        }
    }

    private void CreateTrain(BusinessModel business)
    {
        // Placed at the prefab's UV converted to world space on the territory tiles.
        this.train = SingletonBehaviour<FarmRoot>.Instance.Instantiate<Train>(this.trainPrefabUV.prefab);
        this.train.transform.position = FarmRoot.Territory.Tiles.UVToWorld(this.trainPrefabUV.uv);
        this.train.Initialize(business);
        this.train.OnTapped = this.OnTappedEvent;
        this.train.onBusinessFinish = this.FinishBusiness;
        if (SingletonBehaviour<TutorialManager>.Instance.InTutorial)
        {
            this.train.Shine(false);
            return;
        }
        // Outside the main tutorial, the train shines while the event is active and either
        // business tutorial is still undone.
        this.train.Shine(!CanParticipate() && EvtBusiness.Current.IsActive);
    }

    private void AfterStartFlowDispatched()
    {
        this.OpenSituationWindow();
    }

    private void AfterStartFlowCompleted()
    {
        this.CollectTrophy();
    }

    private void AfterStartFlowReadyOrFinished(BusinessModel business)
    {
        // ウィンドウひらく
        if (this.train.IsIdling || business.RemainStartCount == 0)
        {
            // Opens when the train is idling or RemainStartCount is 0; any other case shows the
            // wait-train message.
            this.OpenBusinessWindow();
        }
        else
        {
            NoticeFieldMessage(Localization.Get("Station.AfterStartAt.WaitTrain"));
        }
    }

    protected override void OnTapInAfterEndAt(bool isHome)
    {
        // After the end, only a home player who finished both tutorials gets past this.
        if (!isHome || !CanParticipate())
        {
            NoticeFieldMessage(Localization.Get("Business.EventEnd"));
            return;
        }

        if (this.window != null)
        {
            return;
        }

        if (this.NoticeTrainMessage())
        {
            return;
        }

        BusinessModel business = IngameController.Instance.Business;
        if (business.state == BusinessModel.State.Dispatched)
        {
            this.InAfterEndFlowDispatched();
        }
        else if (business.state == BusinessModel.State.Completed)
        {
            this.InAfterEndFlowCompleted();
        }
        else
        {
            this.InAfterEndFlowReadyOrFinished();
        }
    }

    private void InAfterEndFlowDispatched()
    {
        this.OpenSituationWindow();
        // Closing the situation window rechecks rewards, so the plate appears or closes.
        this.window.OnDisappeared = () =>
        {
            if (EvtBusiness.Exist && EvtBusiness.Current.IsDisplay)
            {
                this.LoadRewardModel();
            }
        };
    }

    private void InAfterEndFlowCompleted()
    {
        this.CollectTrophy();
    }

    private void InAfterEndFlowReadyOrFinished()
    {
        // Avatars are unlinked before the rewards view opens.
        BusinessManager.Instance.UnlinkAllAvatars();
        this.OpenRewardsWindow();
        // As with the situation window, closing the rewards view rechecks rewards.
        this.window.OnDisappeared = () =>
        {
            if (EvtBusiness.Exist && EvtBusiness.Current.IsDisplay)
            {
                this.LoadRewardModel();
            }
        };
    }
    
    protected override void OnTapInAfterDisplayUntil(bool isHome)
    {
        NoticeFieldMessage(Localization.Get("Business.EventEnd"));
    }

    /// <summary>
    /// Reached from BusinessBase.OnTap when no business event exists at all.
    /// </summary>
    protected override void OnTapInNotExistEvent(bool isHome)
    {
        NoticeFieldMessage(Localization.Get("Station.OverDisplayUntil.FieldMessage"));
    }

    #region private methods

    public void OpenBusinessWindow()
    {
        if (this.window != null)
        {
            return;
        }
        
        this.window = SingletonBehaviour<UIManager>.Instance.PresentUI<BusinessWindow>();
        // The first callback runs on departure: it starts the return timer toward the model's
        // endAt and sends the train off; the second forces an unmanned train back.
        this.window.Initialize(() =>
        {
            // 開始直後
            // >> 出発ボタンの変化
            // >> 列車の移動
            // による、引数 GameTimeを使って。 remainingCounterを起動させる。
            this.SetRemainingTimer(IngameController.Instance.Business.endAt.GetValueOrDefault());
            this.train.OnLeaveStart();
        }, () =>
        {
            this.train.ForceReturnUnmannedTrain();
        });
    }

    private void OpenSituationWindow()
    {
        if (this.window != null)
        {
            return;
        }
        
        this.window = SingletonBehaviour<UIManager>.Instance.PresentUI<BusinessWindow>();
        // The situation view reports a new end time through this callback, which restarts the
        // return timer.
        this.window.InitializeSituation(IngameController.Instance.User, businessEndAt =>
        {
            this.SetRemainingTimer(businessEndAt);
        });
    }

    private void OpenRewardsWindow()
    {
        if (this.window != null)
        {
            return;
        }
        this.window = SingletonBehaviour<UIManager>.Instance.PresentUI<BusinessWindow>();
        this.window.InitializeRewards();
    }

    // TrainがHomeの中央に来て、停止している。
    // FFで入った、かつ、帰ってきていない場合。
    // TrainがHomeの中央にいて、停止している。 
    // これらの状態になった時に、trueを返す
    private bool NoticeTrainMessage()
    {
        // Returns true when a message was shown, so callers stop handling the tap.
        if (train.IsComing)
        {
            NoticeFieldMessage(Localization.Get("Station.AfterStartAt.WaitTrain"));
            return true;
        }
        else if (train.IsWaitStaring)
        {
            NoticeFieldMessage(Localization.Get("Station.AfterStartAt.WaitForAvatar"));
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// 指定時刻になったら列車が帰ってくるタイマーを始動する
    /// </summary>
    /// <param name="triggerTime">指定時刻</param>
    private void SetRemainingTimer(GameTime triggerTime)
    {
        // The previous counter is stopped so two timers never both call OnComebackTime.
        if (this.remainingCounter != null)
        {
            RemainingTimeExecuter.StopTimer(this.remainingCounter);
        }
        this.remainingCounter = new RemainingCounter();
        this.remainingCounter.Initialize(GameTime.Now, triggerTime);
        this.remainingCounter.OnCompleted = this.OnComebackTime;
        RemainingTimeExecuter.StartTimer(this.remainingCounter);

        // Polling runs only on the home field; elsewhere the counter alone brings the train back.
        if (SceneContext.IsHome)
        {
            if (this.pollingCoroutine != null)
            {
                StopCoroutine(this.pollingCoroutine);
            }
            this.pollingCoroutine = StartCoroutine(this.Polling());
        }
    }

    /// <summary>
    /// ポーリング処理
    /// </summary>
    private IEnumerator Polling()
    {
        // Ends at once when no business model is loaded.
        BusinessModel business = IngameController.Instance.Business;
        if (business == null)
        {
            yield break;
        }
        bool isloop = true;
        while (isloop)
        {
            // Each request waits one polling interval first, so the first request comes one
            // interval after the start.
            yield return new WaitForSeconds(EvtBusiness.Current.setting.pollingInterval);
            business = IngameController.Instance.Business;
            // The model is re-read each round, and the loop ends once the business is no longer
            // dispatched.
            if (business.state != BusinessModel.State.Dispatched)
            {
                break;
            }
            // The request is not awaited; the loop goes on to the next wait while it is pending. A
            // past endAt brings the train back now, otherwise the manager gets the new end time
            // and helper count.
            BusinessModel.Polling().Done((Data.BusinessPolling result) =>
            {
                if (result.endAt < GameTime.Now)
                {
                    this.OnComebackTime();
                }
                else
                {
                    BusinessManager.Instance.RefreshBusinessModelByPolling(result.endAt, result.helperAmount);
                }
            }).Conflict(message =>
            {
                // Clearing isloop stops further rounds at the next check of the while condition.
                isloop = false;
            }).AddTo(this);
        }
    }

    /// <summary>
    /// 指定時刻の通知を受けて、列車を帰還させる
    /// </summary>
    private void OnComebackTime()
    {
        // Reached from the counter, from polling, or any other caller; it closes the window and
        // stops both polling and the counter so neither triggers again.
        this.train.ComeBack();
        if (this.window != null)
        {
            this.window.Close();
        }

        if (this.pollingCoroutine != null)
        {
            StopCoroutine(this.pollingCoroutine);
        }
        this.pollingCoroutine = null;

        RemainingTimeExecuter.StopTimer(this.remainingCounter);
        BusinessManager.Instance.SlideOutSummaryPanel();
    }

    // ミニトロフィーを拾ったら、報酬を増やして、トロフィーモデルを削除する。
    // 増やした報酬を表示する。
    // 未回収のトロフィーが残っていることが前提
    private void CollectTrophy()
    {
        // Collects one unreceived trophy per call; when none remain, the business is finished
        // instead.
        MvpTrophy nonCollectTrophy = this.train.MvpTrophies.Find(mt => mt.Model.received == false);
        
        if (nonCollectTrophy != null)
        {
            nonCollectTrophy.OnCollect(nonCollectTrophy.Product);
        }
        else
        {
            this.FinishBusiness();
        }
    }

    private void FinishBusiness()
    {
        IngameController.Instance.Business.Finish();
    }

    /// <summary>
    /// 結果を問い合わせ、報酬が残っているなら警告板をひらく
    /// </summary>
    private void LoadRewardModel()
    {
        // The plate is created at most once while rewards remain, and closed when none remain.
        BusinessRewardModel.Index().Done((BusinessRewardModel.CurrentState currentRewardState) =>
        {
            var existReward = EvtBusiness.Current.ExistNotRecievedReward(currentRewardState);
            if (existReward)
            {
                if (this.plate == null)
                {
                    this.plate = this.CreateMessagePlate();
                }
            }
            else if (this.plate != null)
            {
                this.plate.Close();
            }
        }).AddTo(this);
    }

    private MessagePlate CreateMessagePlate()
    {
        // Returns null without a GameObject, leaving plate unset so a later check can try again.
        if (this.gameObject == null)
        {
            return null;
        }
        MessagePlate plate = SingletonBehaviour<UIManager>.Instance.GenerateUI<MessagePlate>();
        // Anchored on this object with no offset, labelled with displayUntil in the localized
        // format.
        plate.Initialize(this.gameObject, Vector3.zero, EvtBusiness.Current.displayUntil.ToString(Localization.Get("Business.DisplayUntilFormat")));
        return plate;
    }

    #endregion

    // to ILayoutBehaviour

    public void StartLayoutEdit()
    {
        if (!EvtBusiness.Exist) return;

        // The train, polling and timer are all torn down, so nothing drives the destroyed train
        // during editing.
        if (this.train != null)
        {
            Destroy(this.train.gameObject);
        }

        if (this.pollingCoroutine != null)
        {
            StopCoroutine(this.pollingCoroutine);
        }
        if (this.pollingCoroutine != null)
        {
            StopCoroutine(this.pollingCoroutine);
        }
        this.pollingCoroutine = null;
        RemainingTimeExecuter.StopTimer(this.remainingCounter);
    }

    public void EndLayoutEdit()
    {
        if (!EvtBusiness.Exist) return;

        BusinessModel business = IngameController.Instance.Business;
        // Only a dispatched business gets its return timer back.
        if (business.state == BusinessModel.State.Dispatched)
        {
            this.SetRemainingTimer(business.endAt.GetValueOrDefault());
        }

        // Unity treats a destroyed object as equal to null, so the train destroyed in
        // StartLayoutEdit is rebuilt here.
        if (this.train == null)
        {
            CreateTrain(business);
        }
    }
}//end Station

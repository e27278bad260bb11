/*
 * Drives the harbor's ship cycle at home: once unlocked, a ship object alternates between docked
 * and away, and each phase ends on a timer that starts the next movement. Entering leads to
 * OnShipEntered, which times the departure; leaving leads to OnShipLeft, which times the return
 * and schedules a notification. Taps open the harbor window while the ship idles, the voyaging
 * view while it is away, or a message otherwise. The ship stays docked once the user owns every
 * pattern that IsRankCompleted checks, and the campaign sprites and collider follow the event
 * state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Model;
using UnityEngine;

/// <summary>
/// Harbor facility.
/// </summary>
public class HarborFacility: FacilityBase
{
    /// <summary>
    /// Unlock state is read from the workshop facility's activated flag, not from the harbor's own
    /// model.
    /// </summary>
    private bool IsUnlocked { get { return Game.User.Facilities.Workshop.activated; } }

    [SerializeField] Prefab shipPrefab;
    [SerializeField] SpriteRenderer[] campaignSprites;
    [SerializeField] PolygonCollider2D campaignCollider;
    [SerializeField] Transform pivotCenter;
    [SerializeField] string leaveSe;
    [SerializeField] string arrivalSe;

    private Model.HarborModel harborModel;
    private Ship ship;
    private RemainingCounter remainingCounter;
    private VoyagingView voyagingView;
    private HarborWindow harborWindow;

    // @Override
    public override bool IsCallChangeRankLevel() {
        return true;
    }

    // @Override
    public override void Start() {
        base.Start();

        // Created first because every later step, including IsRankCompleted and the campaign
        // checks, reads it.
        harborModel = new Model.HarborModel(Model, Game.Evt.costumePatternLineup);

        // Away from home the campaign objects are hidden, and no ship, timer or coroutine is
        // created.
        if (SceneContext.IsHome == false) {
            SetActiveCampaignObjects(false);
            return;
        }

        if (IsUnlocked) {
            SetActiveCampaignObjects(harborModel.IsCampaign);                        
            InstantiateShip();
            
            // On load, a ship whose stored state is leaving resumes the away phase hidden, unless
            // the rank goals are met, in which case it stays docked and idle.
            if(!IsRankCompleted(Game.User.Rank.Level) && harborModel.IsLeaving) {
                ship.gameObject.SetActive(false);
                OnShipLeft();
            } else {
                SetShipAction(Ship.ActionStateType.Idle);
                OnShipEntered();
            }
        }
        else {
            SetActiveCampaignObjects(false);
        }
        // Runs at home even while locked, so campaign objects can appear once the harbor unlocks.
        StartCoroutine(IntervalActiveCampaignRoutine());
    }

    // 施設初回建設時の船登場処理
    public void FirstArriveShip() {
        // Marks the harbor operational now and plays the entry immediately rather than waiting for
        // a timer.
        Model.operationalAt = GameTime.Now;
        InstantiateShip();
        ShipEnter();
    }

    /// <summary>
    /// Creates the ship only once but rebinds its callbacks on every call; the ship stays hidden
    /// until SetShipAction shows it.
    /// </summary>
    private void InstantiateShip() {
        if(ship == null)
            ship = FarmRoot.Instance.Instantiate<Ship>(shipPrefab);
        ship.OnTapListener = this.OnTap;
        ship.OnShipLeft = OnShipLeft;
        ship.OnShipEntered = OnShipEntered;
        ship.gameObject.SetActive(false);
    }

    // @Override
    public override void OnTap(bool isHome) {
        base.OnTap(isHome);

        if (!isHome) {
            return;
        }

        if(!IsUnlocked) {
            NoticeFieldMessage(FacilityDecorator.LockedMessage(Model));            
            return;
        }

        // Checked in order: completed goals, ship away, ship moving; only an idle docked ship
        // opens the harbor window.
        if (IsRankCompleted(Game.User.Rank.Level)) {
            var message = Localization.Get("HarborFacility.ButlerMessage.Sellout");
            ButlerMessagePopup.Generate(message, null);
        }
        else if(!ship.gameObject.activeSelf) {
            ShowVoyagingView();
        }
        else if(ship.ActionState != Ship.ActionStateType.Idle) {
            NoticeFieldMessage(Localization.Get("HarborFacility.Notice.CanNotRecalledShip"));
        }
        else {
            SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.ActivateHarbor,
                () =>
                {
                    harborWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<HarborWindow>();
                    harborWindow.Initialize(harborModel,
                        () =>
                        {
                            // harborWindow is cleared before ShipLeave because ShipLeave refuses
                            // to depart while a window is recorded.
                            harborWindow = null;
                            ShipLeave();
                        });
                });
        }
    }

    /// <summary>
    /// Docked phase: departure is timed to the model's leave time.
    /// </summary>
    private void OnShipEntered() {
        SetRemainingTimer(harborModel.LeaveTime(), ShipLeave);
    }

    /// <summary>
    /// Away phase: return is timed to the model's entry time, with a notification for the same
    /// moment.
    /// </summary>
    private void OnShipLeft() {
        var entranceTime = harborModel.EntryTime();
        SetRemainingTimer(entranceTime, ShipEnter);
        SetNotification(entranceTime);
    }

    /// <summary>
    /// Stops any previous countdown first so only one timer drives the ship; the new one counts
    /// from now to triggerTime and then runs the callback.
    /// </summary>
    private void SetRemainingTimer(GameTime triggerTime, System.Action onCompletedCallback) {
        if(remainingCounter != null) {
            RemainingTimeExecuter.StopTimer(remainingCounter);
        }
        remainingCounter = new RemainingCounter();
        remainingCounter.Initialize(GameTime.Now, triggerTime);
        remainingCounter.OnCompleted = onCompletedCallback;
        RemainingTimeExecuter.StartTimer(remainingCounter);
    }

    // @Override
    public override void OnChangeRankLevel(int beforeRankLevel, int currentRankLevel) {
    }

    /// <summary>
    /// Voyaging view.
    /// </summary>
    private void ShowVoyagingView() {
        if(voyagingView != null) return; // 表示済み
        voyagingView = SingletonBehaviour<UIManager>.Instance.PresentUI<VoyagingView>();
        // The view shares the away countdown. Its force-enter action asks the model to bring the
        // ship back, applies the crystal cost when the server answers, and cancels the return
        // notification immediately.
        voyagingView.Initialize(remainingCounter, pivotCenter,
            (needCrystal, applyMethod) => {
                harborModel.ShipForceEnter().Done(_ => {
                    if(applyMethod != null) applyMethod(needCrystal, Vector3.zero);                                        
                }).AddTo(this);
                CancelNotification();
            }
        );
    }

    // 船の登場開始処理
    private void ShipEnter() {
        if(voyagingView != null) voyagingView.Close();
        SetShipAction(Ship.ActionStateType.Entering);
    }

    // 船の撤退開始処理
    private void ShipLeave() {
        if(IsRankCompleted(Game.User.Rank.Level)) return; // 後続イベントへの条件を満たしてる場合は、出航できない

        if(harborWindow != null) return; // ハーバー開錠中は出航できない
        SetShipAction(Ship.ActionStateType.Leaving);
    }

    // 船の登場退撤動作処理
    private void SetShipAction(Ship.ActionStateType state) {
        // The ship is shown before acting because entering starts from a hidden ship; only
        // entering and leaving play a sound, idle stays silent.
        ship.gameObject.SetActive(true);
        ship.ExecuteAction(state);
        switch (state) {
            case Ship.ActionStateType.Entering:
                SingletonBehaviour<SoundManager>.Instance.PlaySound(arrivalSe); break;
            case Ship.ActionStateType.Leaving:
                 SingletonBehaviour<SoundManager>.Instance.PlaySound(leaveSe); break;
        }
    }

    // ランクの後続イベント条件を満たしているかどうか
    private bool IsRankCompleted(int rankLevel) {
        if(Game.User.Items == null) return false; // ランキング用のNeighborUserModel時などはハーバー操作を行わない（Game.User.Items等がnullのため）
        var checkPatternList = new List<MstItem>();

        // ランク毎シナリオ解放条件パターンチェック
        Game.Mst.Costumes.ForEach(c => {
            // Only patterns of costumes unlocked at this rank level, and that have a pattern at
            // all, are collected.
            if(!c.IsActivatedByRank(rankLevel)) return;
            if(c.CostumePattern == null) return;
            
            checkPatternList.Add(c.CostumePattern);
        });

        // イベント中は、イベント情報のパターンチェック
        if(harborModel.IsCampaign) {
            // Lineup items are added, and missing master data throws. Event patterns not in the
            // current lineup are then removed, so only this event's patterns count.
            var evtItemIds = harborModel.Evt.LineupMstIds;
            foreach(var Id in evtItemIds) {
                var patternMst = MstItem.FindById(Id);
                if(patternMst == null) throw new UnityException("Not found mst item of harvor event lineup. - [id]" + Id);
                checkPatternList.Add(patternMst);
            }  
            checkPatternList.RemoveAll(m => m.IsEvtCostumePattern 
                                    && Array.Exists(evtItemIds, id => id == m.Id) == false);          
        }
        else {
            // 期間外のイベントパターンをリストから削除
            checkPatternList.RemoveAll(m => m.IsEvtCostumePattern);      
        }

        // True only if some pattern is checked and the user owns at least one of each. An empty
        // list gives false, and three patterns with one at amount 0 also give false.
        return (
            checkPatternList.Count > 0
            &&
            checkPatternList.TrueForAll(i => Game.User.Items.FindByMstID(i.Id).amount > 0)
        );        
    }

    // イベントオブジェクト群の表示切り替え処理
    private void SetActiveCampaignObjects(bool isActive) {
        // Sprites and collider are switched together so their states never diverge.
        foreach(var s in campaignSprites) s.enabled = isActive;
        campaignCollider.SetEnabled(isActive);
    }

    // 前回のイベント表示から10秒毎に再度確認を行います
    private IEnumerator IntervalActiveCampaignRoutine() {
        while(true) {
            yield return new WaitForSeconds(10);
            SetActiveCampaignObjects(harborModel.IsCampaign && IsUnlocked);
        }
    }

    // ランク後続イベント解放での船撤退呼び出し
    public void NoticeRankLevelUp(int oldRankLevel) {
        if(IsRankCompleted(oldRankLevel) == false) return; // 後続イベント解放していない
        if(ship == null) return; // 工房解放演出中などは nullになっている可能性
        ShipLeave();
    }

    /// <summary>
    /// Sets the notification.
    /// </summary>
    /// <param name="endAt">End at.</param>
    private void SetNotification(GameTime endAt) {
        if (!SceneContext.IsHome) {
            return;
        }

        // Whole seconds until the ship returns, truncated.
        var interval = (int)(endAt - GameTime.Now).TotalSeconds;

        // Uses the fixed id 10000, shared with CancelNotification, so scheduling and cancelling
        // refer to the same notification.
        if (Game.User.notification.Check(NotificationModel.Type.Ship)
                && !NotificationModel.CheckSilentTime(interval)) {
            var message = Localization.Get("Ship.Notification");
            LocalNotificationManager.SetNotification(message, interval, 10000);
        }
    }
    
    /// <summary>
    /// Cancels the notification.
    /// </summary>
    private void CancelNotification() {
        LocalNotificationManager.CancelNotification (10000);
 	}
}

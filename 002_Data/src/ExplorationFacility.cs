/*
 * Runs an exploration facility where the player picks workable avatars, confirms a quest, and the
 * facility sends them out, times the trip and hands back their items. A tap at home does one of
 * three things: it collects leftover items, opens the quest window while a trip runs, or opens
 * avatar selection. The chosen list waits in tempExplorers until the quest window confirms it.
 * CreateExplorers then replaces the model's explorers, builds one slot per explorer and starts a
 * shared countdown. The counter field doubles as the exploring flag, so completion, early return
 * and layout editing end a trip by clearing it.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Model;

/// <summary>
/// 探索施設 1 種を表すインスタンスです.
/// </summary>
public class ExplorationFacility : FacilityBase
{
    /// <summary>
    /// Countdown for the current trip; it is non-null exactly while exploring, which is what
    /// IsExploring and IsCompleted read.
    /// </summary>
    RemainingCounter counter;
    ExplorerSelectWindow selectWindow;
    ExplorationWindow questWindow;
    List<ExplorationSlot> explorationSlots = new List<ExplorationSlot>();
    /// <summary>
    /// Explorers chosen in the select window, held until the quest is confirmed; it is set to null
    /// when the select window disappears.
    /// </summary>
    List<FacilityModel.Explorer> tempExplorers = new List<FacilityModel.Explorer>();

    [SerializeField]
    string collectionSE = "se_common_item_get";
    [SerializeField]
    List<GameObject> productPosList;
    [SerializeField]
    List<GameObject> dropPosList;

    /// <summary>
    /// ネットワーク通信中を表すロック
    /// </summary>
    public bool NetworkLock
    {
        get;
        set;
    }

    /// <summary>
    /// Set by ChopTime so that the Completed call it triggers skips its own CompleteExplorers
    /// request after ForceReturnExplorers has been sent; Completed resets it.
    /// </summary>
    bool isChopTime;

    /// <summary>
    /// Rebuilds slots only when the model still holds explorers; an empty list leaves the slot list
    /// untouched.
    /// </summary>
    protected override void RestoreSlots()
    {
        if (Model.explorers.Count <= 0)
        {
            return;
        }
        BuildSlots();
    }

    /// <summary>
    /// Resumes a running trip after restore. Nothing happens with no explorers or when the first
    /// explorer is already marked as returned; otherwise every explorer gets an avatar linked with
    /// no delay, and the countdown restarts.
    /// </summary>
    protected override void RestoreWorking()
    {
        if (Model.explorers.Count <= 0)
        {
            return;
        }
        if (Model.explorers[0].IsReturn)
        {
            return;
        }
        foreach (var e in Model.explorers)
        {
            // An explorer without an avatar takes one from GetHandoffButler so LinkAvatar has
            // something to attach.
            if (e.Avatar == null)
            {
                e.Avatar = GetHandoffButler();
            }
            LinkAvatar(e.Avatar, restore: true, overrideAnime: OverrideAnimationName(), delaySeconds: 0f);
        }
        StartExploring();
    }

    /// <summary>
    /// Stops and drops the timer so IsExploring reads false during layout editing.
    /// </summary>
    protected override void RestoreLayoutEdit()
    {
        if (counter != null)
        {
            RemainingTimeExecuter.StopTimer(counter);
            counter = null;
        }
    }

    /// <summary>
    /// 施設カテゴリに応じた探索中アバターアニメーションの名称を取得します.
    /// 空文字の場合はアニメーションの上書きを行いません.
    /// </summary>
    string OverrideAnimationName()
    {
        switch (Category)
        {
            case global::Model.FacilityCategory.Mine:       return "GoMine";
            case global::Model.FacilityCategory.Mountain:   return "GoMountain";
            case global::Model.FacilityCategory.Sea:        return "GoSea";
            default:                                        return string.Empty;
        }
    }

    /// <summary>
    /// 探索中アバター情報をもとに、稼働スロット情報を構築します.
    /// </summary>
    void BuildSlots()
    {
        // Old slots are cleared before the list is emptied so none keeps state from a previous
        // trip.
        explorationSlots.ForEach(s => s.Clear());
        explorationSlots.Clear();
        foreach (var explorer in Model.explorers)
        {
            // Each explorer's avatar is resolved again from its avatarId, replacing any avatar
            // object set earlier.
            var avatar           = SingletonBehaviour<AvatarManager>.Instance.FindModelByID(explorer.avatarId);
                explorer.Avatar  = avatar;

            var slot = new ExplorationSlot();
            // OnCollected plays the pickup sound whenever a slot collects an item.
            slot.Initialize(this, explorer, onCollectItem: OnCollected);
            explorationSlots.Add(slot);
        }
    }

    public override void OnTap(bool isHome)
    {
        if (!isHome)
        {
            base.OnTap(isHome);
            return;
        }

        // Order matters: after a trip with items still waiting, a tap collects one item and
        // returns without calling base.OnTap. Only while exploring, or once everything is
        // collected, does it open a window and fall through to base.OnTap.
        if (!IsExploring && !IsAllCollected())
        {
            CollectFirstProduct();
            return;
        }
        else if (IsExploring)
        {
            OpenQuestWindow(Model.explorers);
        }
        else
        {
            OpenAvatarMenu();
        }

        base.OnTap(isHome);        
    }

    public void OpenAvatarMenu()
    {
        // Only avatars that are both workable and available are offered; with none, a field
        // message is shown instead of the window.
        var workers = SingletonBehaviour<AvatarManager>.Instance.Workers.FindAll(a => a.Workable && a.IsAvailable);
        if (workers.Count == 0)
        {
            NoticeFieldMessage(Localization.Get("DoesNotHaveAnyWorkableAvatar"));
            return;
        }
        
        workers.SortForExplore(Category);
        var explorers = new List<FacilityModel.Explorer>();
        foreach (var a in workers)
        {
            // Each candidate is wrapped in an explorer bound to this facility's id; server ids and
            // recipes are filled in later by CreateExplorers.
            var explorer = new FacilityModel.Explorer {
                Avatar               = a,
                facilityId           = Model.id.Value
            };
            explorers.Add(explorer);
        }
        selectWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<ExplorerSelectWindow>("QuestAvatarSelectWindow");
        selectWindow.Initialize(base.MstData.Name, explorers, base.MstData);
        selectWindow.onQuestDecide = OnAvatarSelectDialogDecide;
        // Closing the select window discards the pending choice.
        selectWindow.OnDisappeared += () => tempExplorers = null;
    }

    /// <summary>
    /// アバター選択画面で探索を決定した場合のコールバック
    /// </summary>
    /// <param name="list"></param>
    void OnAvatarSelectDialogDecide(List<FacilityModel.Explorer> list)
    {
        // The confirmed list is kept for CreateExplorers, which the quest window reaches through
        // its OK or shortage callbacks.
        tempExplorers = list;
        OpenQuestWindow(list);
    }

    void OpenQuestWindow(List<FacilityModel.Explorer> list)
    {
        questWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<ExplorationWindow>("QuestWindow");
        // Receives the current counter, which is null when opened from the select window and the
        // running timer when opened from a tap while exploring.
        questWindow.Initialize(list, Model, counter);
        questWindow.onQuestOk               = OnQuestOKButton;
        questWindow.onShortageDialogOk      = OnShortageDialogOkButton;
        questWindow.OnDisappeared           = () => { };
        // The shorten button ends the trip early through ChopTime.
        questWindow.onShortenButtonOk       = ChopTime;
    }

    /// <summary>
    /// 探索開始確認ウィンドウの OK ボタンをタップした時に実行します.
    /// </summary>
    void OnQuestOKButton()
    {
        // Plain confirmation spends no crystals: zero cost and no apply callback make
        // CreateExplorers request a start without crystal use.
        var needCrystal = 0;

        CreateExplorers(needCrystal, null);
        
    }

    void OnShortageDialogOkButton(int needCrystal, Action<int, Vector3> applyMethod)
    {
        CreateExplorers(needCrystal, applyMethod);
    }

    /// <summary>
    /// Ends the trip early. The flag makes the following Completed skip its own server request;
    /// once ForceReturnExplorers succeeds, the crystal cost is applied, the timer stopped and the
    /// slots completed. The scheduled notification is cancelled right away, before the server
    /// answers.
    /// </summary>
    void ChopTime(int needCrystal, Action<int, Vector3> applyMethod)
    {
        isChopTime = true;
        Model.ForceReturnExplorers().Done(_ => {
            applyMethod(needCrystal, Vector3.zero);
            if (counter != null)
            {
                RemainingTimeExecuter.StopTimer(counter);
                Completed();
            }
            CompleteSlots();
        });

        CancelNotification();
    }

    /// <summary>
    /// Replaces the model's explorers with the pending choice and sends avatars out staggered two
    /// seconds apart, so the third explorer (i = 2) leaves after 4 seconds. Slots and the timer are
    /// set up at once. The server reply only fills in each explorer's id, drop id and recipe,
    /// matched by avatarId, and applies any crystal cost.
    /// </summary>
    void CreateExplorers(int needCrystal, Action<int, Vector3> applyMethod)
    {
        if (selectWindow != null)
        {
            selectWindow.Close();
        }

        Model.explorers.Clear();
        Model.explorers = tempExplorers;
        Debug.Log(tempExplorers);
        for (var i = 0; i < tempExplorers.Count; i++)
        {
            var explorer = tempExplorers[i];
            LinkAvatar(explorer.Avatar, restore: false, overrideAnime: OverrideAnimationName(), delaySeconds: i * 2f);
        }

        // Crystals are spent only on the shortage path, which is the one caller passing an apply
        // callback.
        var useCrystal =
            applyMethod != null;
        Model.CreateExplorers(tempExplorers, useCrystal).Done(models => {
            if (applyMethod != null)
            {
                applyMethod(needCrystal, Vector3.zero);
            }
            foreach (var model in models)
            {
                var explorer =
                    Model.explorers.Find(e => e.avatarId == model.avatarId);
                if (explorer != null)
                {
                    explorer.id                 = model.id;
                    explorer.mstFacilityDropId  = model.mstFacilityDropId;
                    explorer.ObtainRecipe       = MstItemRecipe.FindById(model.mstItemRecipeId);
                }
            }
        });

        BuildSlots();
        StartExploring();
    }

    /// <summary>
    /// Needs at least one explorer and no running timer. The trip end and length come from the
    /// first explorer alone, while the counter is sized by the explorer count.
    /// </summary>
    void StartExploring()
    {
        if (Model.explorers.Count == 0)
        {
            return;
        }
        if (IsExploring)
        {
            return;
        }

        var explorer        = Model.explorers[0];
        counter             = new ExplorationCounter(Model.explorers.Count);
        var gameTime        = explorer.returnAt;
        counter.Initialize(
            endTime         : gameTime,
            totalSeconds    : explorer.GoingDuration
        );
        counter.OnProgress  = Progress;
        counter.OnCompleted = Completed;
        RemainingTimeExecuter.StartTimer(counter);

        // The local notification fires at the first explorer's return time.
        SetNotification(gameTime);

        StartWorkingAnimation();

        ExplorationStarted();
    }

    /// <summary>
    /// Hooks for subclasses: the first runs once the timer has started, the second receives the
    /// counter's progress callbacks.
    /// </summary>
    protected virtual void ExplorationStarted() { }
    protected virtual void Progress() { }

    /// <summary>
    /// Called by the counter on expiry and by ChopTime. On normal expiry it holds NetworkLock while
    /// CompleteExplorers runs and completes the slots when the server answers. In every case it
    /// clears the flag and the counter so IsExploring turns false, and it closes an open quest
    /// window.
    /// </summary>
    protected void Completed()
    {
        if (!isChopTime)
        {
            NetworkLock = true;
            Model.CompleteExplorers().Done(_ =>
            {
                NetworkLock = false;
                CompleteSlots();
            });
        }
        isChopTime = false;

        counter = null;

        if (questWindow != null)
        {
            questWindow.Close();
        }
    }

    /// <summary>
    /// 探索完了時に実行されるスロット処理をまとめて行います.
    /// </summary>
    public virtual void CompleteSlots()
    {
        // For each slot, finishes it and sends its avatar home, staggered two seconds apart in
        // slot order; the avatar control is found by matching the explorer's avatar id.
        for (var i = 0; i < explorationSlots.Count; i++)
        {
            var slot = explorationSlots[i];
            slot.OnCompleted();
            var avatar = avatarControls.Find(a => a.Id == slot.Explorer.Avatar.id.Value);
            UnlinkAvatar(avatar, immediate: false, delaySeconds: i * 2f);
        }
    }

    /// <summary>
    /// After each unlink, the working animation stops once no avatar controls are left.
    /// </summary>
    public override void UnlinkAvatar(AvatarControl avatar, bool immediate, float delaySeconds)
    {
        base.UnlinkAvatar(avatar, immediate, delaySeconds);
        if (AvatarControls.Count <= 0)
        {
            EndWorkingAnimation();
        }
    }

    /// <summary>
    /// 探索中かどうかを取得します.
    /// </summary>
    protected bool IsExploring
    {
        get
        {
            return counter != null;
        }
    }

    /// <summary>
    /// 探索が完了しているかどうかを取得します(探索中である場合のみ有効)
    /// </summary>
    protected bool IsCompleted
    {
        get
        {
            return counter != null ? counter.IsCompleted() : false;
        }
    }

    /// <summary>
    /// 空いている生産物の配置位置を取得します.
    /// </summary>
    public GameObject GetEmptyProductionPoint()
    {
        // Returns the first product anchor with no children, or null when every anchor is
        // occupied; GetEmptyDropPoint applies the same rule to drop anchors.
        foreach (var p in productPosList)
        {
            if (p.transform.childCount == 0)
            {
                return p;
            }
        }
        return null;
    }

    public GameObject GetEmptyDropPoint()
    {
        foreach (var p in dropPosList)
        {
            if (p.transform.childCount == 0)
            {
                return p;
            }
        }
        return null;
    }

    /// <summary>
    /// True when no explorer still holds an obtained or dropped item, and also true for an empty
    /// list.
    /// </summary>
    bool IsAllCollected()
    {
        foreach (var explorer in Model.explorers)
        {
            if (explorer.IsExistObtainItem || explorer.IsExistDropItem)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Collects at most one item per tap. Slots are scanned in order, with the obtained item tried
    /// before the drop item, and a collect that returns false moves on to the next candidate.
    /// </summary>
    void CollectFirstProduct()
    {
        foreach (var slot in explorationSlots)
        {
            var explorer = slot.Explorer;
            if (explorer.IsExistObtainItem)
            {
                if (slot.CollectObtainItem())
                    return;
            }
            if (explorer.IsExistDropItem)
            {
                if (slot.CollectDropItem())
                    return;
            }
        }
    }
    
    protected override bool HasStyleOfMannerism()
    {
        return false;
    }

    void OnCollected()
    {
        SingletonBehaviour<SoundManager>.Instance.PlaySound(collectionSE);
    }

    protected void SetNotification(GameTime endAt)
    {
        // Notifications are scheduled only at home.
        if (!SceneContext.IsHome)
        {
            return;
        }

        var notificationType    = NotificationDecorator.ExplorerType(Category);
        // Whole seconds from now until return, truncated; a return 90.7 s away gives 90.
        var interval            = (int)(endAt - GameTime.Now).TotalSeconds;

        // Scheduled only when the user has enabled this category's exploration notifications and
        // the interval is outside silent time; the per-category id is the same one
        // CancelNotification uses.
        if (Game.User.notification.Check(notificationType)
                && !NotificationModel.CheckSilentTime(interval))
        {
            var message         = NotificationDecorator.ExplorerMessage(Category);
            LocalNotificationManager.SetNotification(message, interval,
                NotificationDecorator.ExplorerId(Category)
            );
        }
    }
    
    public void CancelNotification()
    {
        LocalNotificationManager.CancelNotification(NotificationDecorator.ExplorerId(Category));
    }
}

/*
 * Runs one production slot of a utility facility through a cycle of waiting, producing, awaiting
 * the server and finished, driven by a FacilitySlotModel. Utilize checks the worker and
 * ingredients, creates the slot model, queues the server request, spends the ingredients and
 * starts a RemainingCounter. When the counter runs out, OnComplete sends the completion request
 * and shows a FacilityProduct, and OnCompleteSuccess grants the main avatar's skill points.
 * Tapping the product calls Collect, which grants exp and items and drops the slot model so the
 * slot is waiting again. OnChopTime finishes early for crystals, and subclasses hook in through
 * the virtual On methods.
 */
using UnityEngine;
using UniPromise;
using UniRx;
using System;
using System.Collections.Generic;
using Model;

public class FacilitySlot : FieldObject
{
    public enum Status
    {
        Waiting,
        Utilizing,
        Updating,
        Completed
    }

    /// <summary>
    /// Set while a completion or time-shortening request is pending; CurrentStatus reads it only
    /// while the slot model is not yet completed.
    /// </summary>
    protected bool updating;
    protected RemainingCounter counter;
    protected FacilitySlotModel slotModel;
    protected UtilityFacilityBase facility;
    protected FacilityProduct product;
    protected UtilizingView utilizingView;

    public Action OnUtilizeSuccessCallBack = null;

    /// <summary>
    /// Set by OnChopTime so the next OnComplete skips its own completion request, because the
    /// ChopTime reply runs OnCompleteSuccess itself; OnComplete clears it again.
    /// </summary>
    protected bool isChopTime = false;


    /// <summary>
    /// 現在のステータスを取得する
    /// </summary>
    protected Status CurrentStatus
    {
        // No model means Waiting. A model not yet completed is Updating while the updating flag is
        // set, and Utilizing otherwise. A completed model is Completed whatever the flag says.
        get
        {
            if (this.slotModel == null)
            {
                return Status.Waiting;
            }
            if (!this.slotModel.IsCompleted)
            {
                if (this.updating)
                {
                    return Status.Updating;
                }
                return Status.Utilizing;
            }
            return Status.Completed;
        }
    }

    /// <summary>
    /// 待機状態かどうかを取得する
    /// </summary>
    public bool IsWaiting
    {
        get
        {
            return (this.CurrentStatus == Status.Waiting);
        }
    }

    /// <summary>
    /// 生産中かどうかを取得する
    /// </summary>
    public bool IsUtilizing
    {
        get
        {
            return (this.CurrentStatus == Status.Utilizing);
        }
    }

    /// <summary>
    /// ネットワーク変換中かどうかを取得する
    /// </summary>
    public bool IsUpdating
    {
        get
        {
            return (this.CurrentStatus == Status.Updating);
        }
    }
    /// <summary>
    /// 完成済みかどうかを取得する
    /// </summary>
    public bool IsCompleted
    {
        get
        {
            return (this.CurrentStatus == Status.Completed);
        }
    }

    public UtilityFacilityBase Facility
    {
        get
        {
            return this.facility;
        }
    }

    public RemainingCounter Counter
    {
        get
        {
            return this.counter;
        }
    }

    public FacilitySlotModel SlotModel
    {
        get
        {
            return this.slotModel;
        }
    }

    public override int RaycastPriority(List<GameObject> hitObjs)
    {
        // While layout editing is active in one-touch mode, the slot takes the lowest possible
        // priority so other hit objects win the raycast.
        if (IngameController.Layout.EditTarget != null && IngameController.Layout.EditOneTouch)
        {
            return int.MinValue;
        }
        return base.RaycastPriority(hitObjs);
    }

    public MstItem ProducingItem
    {
        get
        {
            // Requires a slot model. Returns null when the model has no recipe; otherwise returns
            // the item looked up by the recipe's ProductId.
            if (this.slotModel.MstItemRecipe == null)
            {
                return null;
            }
            return MstItem.FindById(this.slotModel.MstItemRecipe.ProductId);
        }
    }

    public virtual void Initialize(UtilityFacilityBase facility, FacilitySlotModel facilitySlotModel)
    {
        this.facility = facility;
        this.slotModel = facilitySlotModel;

        if (this.IsUtilizing)
        {
            // 経過がある場合は、継続する
            this.SetRemainingTimer();
        }
        else if (this.IsCompleted)
        {
            // 経過において完成していた場合は、生成物を作る
            this.InstantiateProduct();
        }
    }

    public virtual void SuspendLayoutEdit()
    {
        // Only the timer stops; the counter object stays, and SetRemainingTimer replaces it on the
        // next start.
        this.StopRemainingTimer();
    }

    protected bool IsRecipeMatch(MstItemRecipe recipe)
    {
        int? mstFacilityId = recipe.MstFacilityId;
        // A recipe whose facility id is null never matches, even against facility id 0, although
        // GetValueOrDefault alone would return 0 for it.
        return mstFacilityId.GetValueOrDefault() == this.facility.MstData.Id && mstFacilityId != null;
    }

    public virtual void Utilize(MstItemRecipe mstItemRecipe, AvatarModel avatarModel, bool allowAlchemize, Action onSuccess = null, Action onCancel = null, Action onAlchemizeExecute = null)
    {
        // The checks run in this order: slot busy, wrong facility, avatar not workable, no
        // workload left, skill too low, missing ingredients. Each failure calls onCancel and
        // returns before any state changes, and the workable, workload and skill checks also show
        // a notice.
        if (!this.IsWaiting)
        {
            if (onCancel != null)
            {
                onCancel();
            }
            return;
        }
        if (!this.IsRecipeMatch(mstItemRecipe))
        {
            if (onCancel != null)
            {
                onCancel();
            }
            return;
        }
        if (!avatarModel.Workable)
        {
            SingletonBehaviour<PopupMessageNotifier>.Instance.NoticeMessage(Localization.Get("FacilitySlot.Notice.NotWorkable"), base.transform.position, SeType.Normal);
            if (onCancel != null)
            {
                onCancel();
            }
            return;
        }
        if (avatarModel.AvailableWorkload() <= 0)
        {
            SingletonBehaviour<PopupMessageNotifier>.Instance.NoticeMessage(Localization.Get("FacilitySlot.Notice.NotEnoughVitality"), base.transform.position, SeType.Normal);
            if (onCancel != null)
            {
                onCancel();
            }
            return;
        }
        if (!mstItemRecipe.isSkillOk(SingletonBehaviour<AvatarManager>.Instance.Collection))
        {
            SingletonBehaviour<PopupMessageNotifier>.Instance.NoticeMessage(Localization.Get("FacilitySlot.Notice.NotEnoughSkill"), base.transform.position, SeType.Normal);
            if (onCancel != null)
            {
                onCancel();
            }
            return;
        }
        if (!Game.User.Items.IsEnough(mstItemRecipe))
        {
            // With alchemizing allowed, the shortage dialog opens but onCancel still runs now; the
            // dialog's own callback starts production later and calls onAlchemizeExecute.
            if (allowAlchemize)
            {
                this.Alchemize(mstItemRecipe, avatarModel, onAlchemizeExecute);
            }
            else
            {
                SingletonBehaviour<PopupMessageNotifier>.Instance.NoticeMessage(Localization.Get("FacilitySlot.Notice.Ingredient"), base.transform.position, SeType.Normal);
            }
            if (onCancel != null)
            {
                onCancel();
            }
            return;
        }
        // From here production is committed locally. The new model replaces the slot's, the server
        // request is queued with OnUtilizeSuccess as its reply, and the ingredients are spent at
        // once rather than on the reply.
        this.slotModel = FacilitySlotModel.CreateTo(this.facility.Model, avatarModel, mstItemRecipe);
        SlotRequestQueue.Utilize(this.slotModel, new Action(this.OnUtilizeSuccess));
        foreach (MstItemRecipeIngredient current in mstItemRecipe.Ingredients)
        {
            Game.User.Items.UseItem(current.MstItemId, current.Amount);
        }
        this.SetRemainingTimer();
        this.OnUtilize(mstItemRecipe, avatarModel);
        this.facility.OnUtilized(mstItemRecipe, avatarModel, false);
        if (onSuccess != null)
        {
            onSuccess();
        }
    }

    private void Alchemize(MstItemRecipe mstItemRecipe, AvatarModel avatarModel, Action onExecute = null)
    {
        // Opens the shortage dialog; nothing further happens until the player pays with crystals,
        // which runs onUseCrystal.
        ShortageItemDialog shortageItemDialog = ShortageItemDialog.Generate(Localization.Get("ShortageItemDialog.Notice"), Localization.Get("ShortageItemDialog.OK"), Localization.Get("ShortageItemDialog.Cancel"), mstItemRecipe, string.Empty);
        int needCrystal = shortageItemDialog.NeedCrystalAmount;
        shortageItemDialog.onUseCrystal = delegate(Action<int, Vector3> applyMethod)
        {
            this.slotModel = FacilitySlotModel.CreateTo(this.facility.Model, avatarModel, mstItemRecipe);
            // The crystal cost is applied through applyMethod only once the alchemize promise
            // completes; AddTo ties the promise to this object's lifetime.
            Promise<Unit> alchemizePromise = this.slotModel.Alchemize().Done(delegate(Unit _)
            {
                applyMethod(needCrystal, Vector3.zero);
            });
            alchemizePromise.AddTo(this);
            ItemCollection items = Game.User.Items;
            foreach (MstItemRecipeIngredient current in mstItemRecipe.Ingredients)
            {
                ItemModel itemModel = items.FindByMstID(current.MstItemId);
                int held = itemModel.amount;
                int needed = current.Amount;
                // Spends what is held, capped at what the recipe needs, so holding 2 against a
                // need of 5 uses 2.
                int used = (held <= needed) ? held : needed;
                items.UseItem(current.MstItemId, used);
            }
            this.SetRemainingTimer();
            this.OnUtilize(mstItemRecipe, avatarModel);
            this.facility.OnUtilized(mstItemRecipe, avatarModel, true);
            if (onExecute != null)
            {
                onExecute();
            }
        };
    }

    protected void SetRemainingTimer()
    {
        // The old counter is stopped first so an earlier timer can't also fire OnComplete for this
        // slot.
        if (this.Counter != null)
        {
            RemainingTimeExecuter.StopTimer(this.Counter);
        }
        this.counter = new RemainingCounter();
        // The counter runs from the model's start and end times, calling OnProgress as it ticks
        // and OnComplete when it runs out.
        this.counter.Initialize(this.slotModel.startAt, this.slotModel.endAt);
        this.counter.OnProgress = new Action(this.OnProgress);
        this.counter.OnCompleted = new Action(this.OnComplete);
        RemainingTimeExecuter.StartTimer(this.Counter);
    }

    protected void StopRemainingTimer()
    {
        if (this.Counter != null)
        {
            RemainingTimeExecuter.StopTimer(this.Counter);
        }
    }

    public virtual bool Collect()
    {
        if (!this.IsCompleted)
        {
            return false;
        }
        MstItemRecipe recipe = this.slotModel.MstItemRecipe;
        // Full storage leaves the finished slot and its product in place so they can be collected
        // later; the notice names the barn or the silo by where the item is stored.
        if (!Game.User.Items.CanObtain(recipe.MstItem, recipe.ProducedAmount))
        {
            if (recipe.MstItem.Stored == ItemStoreType.InBarn)
            {
                SingletonBehaviour<PopupMessageNotifier>.Instance.NoticeMessage(Localization.Get("FacilitySlot.InventoryMax.Barn"), base.transform.position, SeType.Normal);
            }
            else
            {
                SingletonBehaviour<PopupMessageNotifier>.Instance.NoticeMessage(Localization.Get("FacilitySlot.InventoryMax.Silo"), base.transform.position, SeType.Normal);
            }
            return false;
        }
        IngameController.Instance.Achieve(MstAchievement.Categories.CollectRecipe, 1, new int?(this.facility.MstData.Id));
        Vector3 p = SingletonBehaviour<IconLauncher>.Instance.WorldToUIPoint(base.transform);
        IngameController.Instance.AddExp(recipe.GainedExpPoint, p, IconLauncher.Type.Homing);
        MstItem item = MstItem.FindById(recipe.ProductId);
        IngameController.Instance.ObtainItemWithHomingIcon(item, recipe.ProducedAmount, p);
        // The server request is sent with an empty reply handler. The slot is emptied locally
        // right away: its model is removed from the facility model's slot list and cleared, so the
        // slot reads as Waiting.
        SlotRequestQueue.Collect(this.slotModel, delegate
        {
        });
        this.facility.Model.slots.Remove(this.slotModel);
        this.slotModel = null;
        this.OnCollecte();
        this.facility.OnCollected();
        return true;
    }

    protected virtual void OnUtilize(MstItemRecipe mstItemRecipe, AvatarModel avatarModel)
    {
    }

    protected virtual void OnUtilizeSuccess()
    {
        if (this.OnUtilizeSuccessCallBack != null)
        {
            this.OnUtilizeSuccessCallBack();
        }
    }

    protected virtual void OnProgress()
    {
    }

    protected virtual void OnComplete()
    {
        // After a time shortening, the ChopTime request handles completion, so no second
        // completion request is sent.
        if (!this.isChopTime)
        {
            SlotRequestQueue.Complete(this.slotModel, new Action(this.OnCompleteSuccess));
            this.updating = true;
        }
        // The product is shown without waiting for the server reply.
        this.InstantiateProduct();
        this.HideToolTip();
        this.isChopTime = false;
    }

    protected virtual void OnCompleteSuccess()
    {
        // Unity's equality treats a destroyed component as null, so a reply that arrives after the
        // slot is gone does nothing.
        if (this == null)
        {
            return;
        }
        this.updating = false;

        // Without a main avatar the method returns here, so neither the skill points nor the
        // facility's OnProduceCompleted happen.
        if (facility.BelongMainAvatar == null) return;
        AvatarModel avatar = facility.BelongMainAvatar.ModelData;

        if (avatar != null)
        {
            this.GainedSkillPoint(avatar);
        }
        facility.OnProduceCompleted();
    }

    protected virtual void OnCollecte()
    {
        if (this.product != null)
        {
            UnityEngine.Object.Destroy(this.product.gameObject);
            this.product = null;
        }
    }

    public override void OnTap(bool isHome)
    {
        if (!isHome)
        {
            return;
        }
        if (this.IsUtilizing)
        {
            this.ShowToolTip();
        }
    }

    public void ShowToolTip()
    {
        if (!this.IsUtilizing)
        {
            return;
        }
        if (this.utilizingView != null)
        {
            // 生産状態を表示中
            return;
        }
        this.utilizingView = SingletonBehaviour<UIManager>.Instance.PresentUI<UtilizingView>("UtilizingView", null);
        // The view gets a null avatar when the facility has no main avatar, and gets OnChopTime as
        // its handler for paying to finish early.
        AvatarModel avatar = (!(facility.BelongMainAvatar != null)) ? null : facility.BelongMainAvatar.ModelData;
        this.utilizingView.Initialize(avatar, this, new Action<int, Action<int, Vector3>>(this.OnChopTime));
    }

    public void HideToolTip()
    {
        if (this.utilizingView != null)
        {
            this.utilizingView.Close();
            this.utilizingView = null;
        }
    }

    /// <summary>
    /// 時短
    /// </summary>
    public virtual void OnChopTime(int needCrystal, Action<int, Vector3> applyMethod)
    {
        // The updating flag makes the slot read as Updating until the reply, and isChopTime keeps
        // the counter's OnComplete from sending its own request. When ChopTime succeeds, the
        // crystal cost is applied and OnCompleteSuccess runs.
        this.updating = true;
        this.slotModel.ChopTime().Done(delegate(Unit _)
        {
            applyMethod(needCrystal, Vector3.zero);
            OnCompleteSuccess();
        });
        isChopTime = true;
    }

    protected virtual void InstantiateProduct()
    {
        if (product != null)
        {
            // すでに作成済み
            return;
        }
        var emptyPoint = facility.GetEmptyProductionPoint();
        // With no free production point the product stays null, and the slot can't be collected by
        // tapping until a product is created.
        if (emptyPoint == null)
        {
            return;
        }
        product = FacilityProduct.InstantiateTo(emptyPoint.transform, facility);
        product.Initialize(ProducingItem, new Action<FacilityProduct>(this.OnProductTapped));
    }

    public override void CloseAllRetainUI()
    {
        this.HideToolTip();
    }

    public void OnProductTapped(FacilityProduct product)
    {
        this.Collect();
    }

    private void GainedSkillPoint(AvatarModel avatar)
    {
        // If any link is missing (the recipe, its facility id or the facility record), a warning
        // is logged and no points are granted. Otherwise points and level-up handling match
        // ExplorationSlot.GainedSkillPoint.
        MstItemRecipe recipe = this.slotModel.MstItemRecipe;
        if (recipe == null)
        {
            Debug.LogWarning("MstItemRecipe is null!!!");
            return;
        }
        int? mstFacilityId = recipe.MstFacilityId;
        if (mstFacilityId == null)
        {
            Debug.LogWarning("mstFacilityId is null!!!!");
            return;
        }
        MstFacility mstFacility = MstFacility.FindByID(recipe.MstFacilityId.Value);
        if (mstFacility == null)
        {
            Debug.LogWarning("MstFacility is null!!!!!");
            return;
        }
        int gainedPoint = Skill.GainedSkillPoint(recipe.GainedSkillPoint, avatar.ability.intelligence);
        Skill.Type skillType = recipe.SkillType;
        bool leveledUp = avatar.skill.SkillPointAddition(skillType, gainedPoint);
        if (leveledUp)
        {
            string skillName = AvatarDecorator.SkillText(skillType);
            string message = Localization.Format("SimpleMessage.SkillUp", new object[]
            {
                avatar.name,
                skillName
            });
            SingletonBehaviour<SimpleMessageNotifier>.Instance.AddWithAvatarCategory(avatar.id.Value, message, SimpleMessage.Pattern.Default);
            avatar.UpdateSkillRecord();
        }
        Debug.Log("SkillPoint:" + gainedPoint + " AvatarName:" + avatar.name + " id:" + avatar.id);
    }

    /// <summary>
    /// 削除前処理
    /// </summary>
    public virtual void OnRemove()
    {
        // Stops the counter so it doesn't call OnComplete on a slot that is being removed.
        if (counter != null)
        {
            RemainingTimeExecuter.StopTimer(counter);
        }
    }
}

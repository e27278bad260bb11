/*
 * One cargo slot of a balloon, shown for the player's own cargo or a neighbour's. UpdateView picks
 * one of three states. A disabled slot with a redraw time shows "change" plus a countdown; a
 * packed slot shows "full" with the helper's family name; anything else shows "empty" with item
 * icon, check mark and help text. isOwn and the neighbour packability rule decide the check mark,
 * the disable sprites and whether taps are accepted. The countdown's completion, or paying
 * crystals through the RemainingTime UI, calls UpdateView again. OnDestroy stops the running
 * counter.
 */
using System;
using UnityEngine;

public class CargoItem : MonoBehaviour
{
    [SerializeField] UISprite select;
    [SerializeField] UISprite check;
    [SerializeField] UILabel helpLabel;
    [SerializeField] GameObject helpObj;
    [SerializeField] UILabel sellingUserLabel;
    [SerializeField] GameObject sellingUserObj;
    [SerializeField] GameObject empty;
    [SerializeField] GameObject change;
    [SerializeField] GameObject full;
    [SerializeField] UISprite emptyDisableSprite;
    [SerializeField] UISprite changeDisableSprite; 
    [SerializeField] UITable remainingTimerTable;

    /// <summary>
    /// True after Initialize, false after InitializeNeighbor; playerModel is only set and read on
    /// the neighbour path.
    /// </summary>
    private bool isOwn;
    private UserProfileModel playerModel;

    public BalloonCargoModel Model
    {
        get { return model; }
    }

    /// <summary>
    /// A neighbour can pack only if help was requested, the user meets RequiredLevel, and
    /// friend-only help comes from a friend. For example, GlobalHelp with a high enough level is
    /// packable even for a non-friend.
    /// </summary>
    bool IsPackableNeighbors
    {
        get
        {
            bool isNotSetHelp   = (model.helpType == BalloonCargoModel.HelpType.NoHelp);
            bool isUnderLevel   = (Game.User.Level < model.RequiredLevel);
            bool isNotFriend    = (playerModel.IsFriend == false);
            bool isFriendHelp   = (model.helpType == BalloonCargoModel.HelpType.FriendHelp);
            return (isNotSetHelp || isUnderLevel || (isNotFriend && isFriendHelp)) == false;
        }
    }

    private BalloonCargoModel model;
    private RemainingCounter counter;
    private RemainingTime remainingTime;
    /// <summary>
    /// Kept so the public GenerateRemainingTime() can create the timer later at the same depth.
    /// </summary>
    private int remainTimeDepth;
    public Action<string> onRemainingTimeConflict;
    public Action<CargoItem> onTap;

    private InventoryItem inventoryItem;

    public void Initialize(BalloonCargoModel model, int remainTimeDepth)
    {
        this.model = model;
        isOwn = true;

        this.remainTimeDepth = remainTimeDepth;

        // isOwn was just set true, so in effect the timer is created for any disabled slot that
        // has a redraw time.
        if (!this.model.IsEnable && (this.model.redrawAt != null && isOwn))
        {
            GenerateRemainingTime(remainTimeDepth);
        }

        remainingTimerTable.Reposition();
        UpdateView();
    }

    public void InitializeNeighbor(BalloonCargoModel model, UserProfileModel playerModel)
    {
        this.model = model;
        isOwn = false;
        this.playerModel = playerModel;

        remainingTimerTable.Reposition();
        UpdateView();
    }

    public void UpdateView()
    {
        // A slot waiting to be redrawn returns here, so the item icon, check mark and help text
        // are not evaluated for it.
        if (!model.IsEnable && model.redrawAt != null)
        {
            empty.SetActive(false);
            change.SetActive(true);
            full.SetActive(false);
            SetItemIcon(false);
            check.enabled = false;
            changeDisableSprite.enabled = !isOwn;

            SetEmptyDisableSprite();

            SetRemainingTimer();

            return;
        }

        // The user's own stock of the requested item drives both the icon and whether the check
        // mark shows enough is held.
        ItemModel itemModel = Game.User.Items.FindByMstID(model.MstItem.Id);
        SetItemIcon(true, itemModel);
        SetCheckIcon(itemModel);
        changeDisableSprite.enabled = false;

        SetEmptyDisableSprite();

        if (model.IsPacked)
        {
            empty.SetActive(false);
            change.SetActive(false);
            full.SetActive(true);

            if (model.helpType != BalloonCargoModel.HelpType.NoHelp)
            {
                sellingUserLabel.text = EvtDecorator.FamilyName(model);
            }
            else
            {
                sellingUserObj.SetActive(false);
            }
            return;
        }

        empty.SetActive(true);
        change.SetActive(false);
        full.SetActive(false);

        UpdateHelpView();
    }

    void SetCheckIcon(ItemModel itemModel)
    {
        if (model.IsPacked)
        {
            check.enabled = false;
            return;
        }

        bool isEnough = itemModel.IsEnough(model.amount);
        if (isOwn)
        {
            check.enabled = isEnough;
        }
        else
        {
            // For a neighbour, the check mark also requires that the player is allowed to pack,
            // not just that they hold enough.
            check.enabled = isEnough && IsPackableNeighbors;
        }
    }

    void SetEmptyDisableSprite()
    {
        // Packed slots leave the sprite in its previous state.
        if (model.IsPacked)
        {
            return;
        }

        if (isOwn)
        {
            emptyDisableSprite.enabled = false;
        }
        else
        {
            emptyDisableSprite.enabled = !(IsPackableNeighbors);
        }
    }

    void UpdateHelpView()
    {
        switch (model.helpType)
        {
            case BalloonCargoModel.HelpType.NoHelp:
                helpObj.SetActive(false);
                break;

            case BalloonCargoModel.HelpType.FriendHelp:
                helpObj.SetActive(true);
                if (isOwn)
                {
                    helpLabel.text = (Localization.Get("CargoItem.FriendHelp.Own.Text"));
                }
                else
                {
                    helpLabel.text = (Localization.Get("CargoItem.FriendHelp.Others.Text"));
                }
                break;

            case BalloonCargoModel.HelpType.GlobalHelp:
                helpObj.SetActive(true);
                if (isOwn)
                {
                    helpLabel.text = (Localization.Get("CargoItem.GlobalHelp.Own.Text"));
                }
                else
                {
                    helpLabel.text = (Localization.Get("CargoItem.GlobalHelp.Others.Text"));
                }
                break;
        }
    }

    private void SetItemIcon(bool enable, ItemModel itemModel = null)
    {
        // The InventoryItem on this object is looked up once and cached.
        if (inventoryItem == null)
        {
            inventoryItem = GetComponent<InventoryItem>();
        }

        // When disabling, the icon is not re-initialised; only SetEnable(false) runs.
        if (enable)
        {
            inventoryItem.Initialize(itemModel);
            inventoryItem.SetAmountLabelText(model.amount.ToString());
        }

        inventoryItem.SetEnable(enable);
    }

    public void SetActiveSelectCursor(bool isActive)
    {
        select.enabled = isActive;
    }

    public void GenerateRemainingTime()
    {
        // No-op for enabled slots and for neighbours' cargo.
        if (this.model.IsEnable || !isOwn) return;

        GenerateRemainingTime(remainTimeDepth);
    }

    private void GenerateRemainingTime(int remainTimeDepth)
    {
        // At most one RemainingTime widget is created per slot.
        if (remainingTime != null) return;
        remainingTime = SingletonBehaviour<UIManager>.Instance.GenerateUI<RemainingTime>("RemainingTimeOnUI");
        Util.Reparent(remainingTimerTable.gameObject, remainingTime.gameObject);
        remainingTime.BaseDepth = remainTimeDepth;
    }

    private void SetRemainingTimer()
    {
        if (remainingTime == null)
        {
            return;
        }

        // The previous counter is stopped before replacement so two timers never run for one slot.
        if (counter != null)
        {
            RemainingTimeExecuter.StopTimer(counter);
        }

        counter = new RemainingCounter();
        // When the countdown ends UpdateView runs again, which normally switches the slot to its
        // empty state.
        counter.OnCompleted = () => UpdateView();
        counter.Initialize((GameTime)model.redrawAt, (GameTime)model.enableAt);
        RemainingTimeExecuter.StartTimer(counter);
        remainingTime.Initialize(counter);
        remainingTime.OnCrystalUsed = OnCrystalUsed;
    }

    private void OnCrystalUsed(int needCrystal, Action<int, Vector3> applyMethod)
    {
        // The UI stays locked while the ready request is pending; both the success and the error
        // callbacks unlock it.
        SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Normal);

        this.model.Ready(() =>
        {
            SingletonBehaviour<UIManager>.Instance.Unlock();
            if (applyMethod != null)
            {
                // Unity's overloaded equality makes this false once the object is destroyed. In
                // that case the view is not touched, but applyMethod still runs.
                if (this != null)
                {
                    RemainingTimeExecuter.StopTimer(this.counter);
                    this.UpdateView();
                }
                applyMethod(needCrystal, Vector3.zero);
            }
        }
        ,(string error) =>
        {
            SingletonBehaviour<UIManager>.Instance.Unlock();
            // On failure the crystal window is closed and the error text goes to
            // onRemainingTimeConflict.
            remainingTime.CloseDiamondWindow();
            if (onRemainingTimeConflict != null) onRemainingTimeConflict(error);
        });
    }

    /// <summary>
    /// Stops the counter so the executer no longer runs it after the slot is gone.
    /// </summary>
    void OnDestroy()
    {
        if (counter != null)
        {
            RemainingTimeExecuter.StopTimer(counter);
        }
    }

    public void OnTap()
    {
        // Taps are ignored on packed or not-yet-enabled slots. For neighbours, a visible disable
        // sprite also blocks the tap.
        if (model.IsPacked || !model.IsEnable) return;
        if (!isOwn)
        {
            if (emptyDisableSprite.isActiveAndEnabled ||
                changeDisableSprite.isActiveAndEnabled)
            {
                return;
            }
        }

        if (onTap != null)
        {
            onTap(this);
        }
        // The cursor is turned on here but not cleared; callers turn it off through
        // SetActiveSelectCursor.
        SetActiveSelectCursor(true);
    }
}

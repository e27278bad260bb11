/*
 * Lets the user pick a skill or ability power-up item from inventory and apply it to one avatar.
 * Initialize and the tab handlers set selectType and call UpdateView, which filters and sorts the
 * inventory and rebuilds the grid. Tapping an entry sets selectItem and enables the use button
 * only for an available item. After the user confirms, OnUseButton calls PowerUp, reports the
 * result through onPowerUp, and then either refreshes availability or removes the entry once it is
 * used up. A conflict shows a butler dialog that closes the window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UsePowerUpItemWindow : WindowUI
{
    /// <summary>
    /// Prefixes for the names of the grid's child objects, such as "skill_item003".
    /// </summary>
    private const string SkillHeader = "skill_";
    private const string AbilityHeader = "ability_";

    /// <summary>
    /// スクロールバーを出さないように設定できる表示項目数
    /// </summary>
    private const int DisplayItemCount = 7;

    [SerializeField]
    private UIGrid grid;

    [SerializeField]
    private UIScrollView scrollView;

    [SerializeField]
    private UIScrollBar scrollBar;

    [SerializeField]
    private GameObject skillTabUp;

    [SerializeField]
    private GameObject skillTabDown;

    [SerializeField]
    private GameObject abilityTabUp;

    [SerializeField]
    private GameObject abilityTabDown;

    [SerializeField]
    private UILabel emptySkillUpLabel;

    [SerializeField]
    private UILabel emptyAbilityUpLabel;

    [SerializeField]
    private UIButton useButton;

    [SerializeField]
    private Prefab itemPrefab;

    private AvatarModel avatar;

    /// <summary>
    /// Null while nothing is selected. Every path that clears it also disables the use button.
    /// </summary>
    private UseAvatarPowerUpItem selectItem;

    private ItemType selectType;

    private ItemCollection inventory;

    /// <summary>
    /// Mirrors the grid's children. Lookups match entries by mstItemId, so each master item is
    /// expected to appear once.
    /// </summary>
    private List<UseAvatarPowerUpItem> itemList = new List<UseAvatarPowerUpItem>();

    public System.Action<AvatarModel, ItemModel, int> onPowerUp;

    public System.Action onConflictDialogClose;

    public enum ItemType
    {
        Skill,
        Ability,
    }

    public void Initialize(ItemType type, AvatarModel avatar)
    {
        this.selectType = type;
        this.inventory = Game.User.Items;

        switch (type)
        {
            case ItemType.Skill:
                SetActiveSkillTab(true);
                SetActiveAbilityTab(false);
                break;
            case ItemType.Ability:
                SetActiveSkillTab(true);
                SetActiveAbilityTab(false);
                break;
        }

        this.avatar = avatar;
        this.selectItem = null;
        // The use button stays disabled until an available item is tapped.
        this.useButton.isEnabled = false;
        this.UpdateView();
    }

    public override void Open(bool animation)
    {
        Transform parent = transform.parent;
        UIWidget uiWidget = GetComponent<UIWidget>();
        if (parent != null && uiWidget != null)
        {
            // Anchors the window to its parent with zero offsets, so it covers the parent widget
            // before the base class opens it.
            uiWidget.SetAnchor(parent.gameObject, 0, 0, 0, 0);
        }

        base.Open(animation);
    }

    public override void Close(bool animation)
    {
        base.Close(animation);
    }

    private void SetActiveSkillTab(bool isActive)
    {
        this.skillTabUp.SetActive(isActive);
        this.skillTabDown.SetActive(!isActive);
    }

    private void SetActiveAbilityTab(bool isActive)
    {
        this.abilityTabUp.SetActive(isActive);
        this.abilityTabDown.SetActive(!isActive);
    }

    private void SetEmptyLabel(bool isActive)
    {
        this.emptySkillUpLabel.gameObject.SetActive(isActive && this.selectType == ItemType.Skill);
        this.emptyAbilityUpLabel.gameObject.SetActive(isActive && this.selectType == ItemType.Ability);
    }

    private void UpdateView()
    {
        List<ItemModel> list = new List<ItemModel>();
        string header = string.Empty;
        switch (this.selectType)
        {
            case ItemType.Skill:
                SetActiveSkillTab(true);
                SetActiveAbilityTab(false);
                list = this.inventory.FindAll(sm => sm.Mst.IsSkillItem);
                header = SkillHeader;
                break;
            case ItemType.Ability:
                SetActiveSkillTab(false);
                SetActiveAbilityTab(true);
                list = this.inventory.FindAll(sm => sm.Mst.IsAbilityItem);
                header = AbilityHeader;
                break;
        }
        // Sorts by ascending mstItemId. Example: for ids 12 and 5 the comparer returns 7, which
        // puts 5 first.
        list.Sort((a, b) => a.mstItemId - b.mstItemId);

        // GenerateItems has no yield before it ends, so StartCoroutine rebuilds the whole grid
        // within this call.
        StartCoroutine(GenerateItems(list, header));
    }

    private IEnumerator GenerateItems(List<ItemModel> models, string header)
    {
        Util.DeleteAllChildren(this.grid.transform);
        this.itemList.Clear();

        // With no matching items, the grid, scroll bar and scroll view are hidden and the empty
        // label for the current kind is shown instead.
        bool isEmpty = models.Count <= 0;
        SetItemEmpty(isEmpty);
        if (isEmpty)
        {
            yield break;
        }

        int index = 0;
        foreach(ItemModel model in models)
        {
            // Items with zero amount are skipped, and index only advances for shown items, so the
            // object names stay consecutive.
            if (model.amount <= 0)
            {
                continue;
            }

            bool isAvailable = model.IsAvailable(this.avatar);

            UseAvatarPowerUpItem item = this.InstantiateItem(model, index, isAvailable, header);
            this.itemList.Add(item);

            ++index;
        }

        // Checked again because a non-empty list whose amounts are all zero still produces no
        // entries.
        isEmpty = this.itemList.Count <= 0;
        SetItemEmpty(isEmpty);
        if (isEmpty)
        {
            yield break;
        }

        // The grid is laid out once after all children are added, and the view scrolls back to its
        // start.
        this.grid.repositionNow = true;
        this.grid.Reposition();
        this.scrollView.ResetPosition();

        yield return true;
    }

    private UseAvatarPowerUpItem InstantiateItem(ItemModel model, int index, bool isAvailable, string header)
    {
        UseAvatarPowerUpItem item = Util.InstantiateTo<UseAvatarPowerUpItem>(this.grid.gameObject, this.itemPrefab);
        // Example: header "ability_" and index 4 give the name "ability_item004".
        item.gameObject.name = string.Format(header + "item{0:000}", index);
        item.Initialize(model, isAvailable);
        item.onTap = (UseAvatarPowerUpItem i) =>
           {
               this.selectItem = i;
               foreach (UseAvatarPowerUpItem upi in this.itemList)
               {
                   // The cursor goes on every entry whose mstItemId matches the tapped one and is
                   // cleared on the rest.
                   bool isSelect = (upi.Model.mstItemId == this.selectItem.Model.mstItemId);
                   upi.SetActiveSelectCursor(isSelect);
               }
               this.useButton.isEnabled = (this.selectItem != null && this.selectItem.Model != null && this.selectItem.IsAvailable);
           };
        return item;
    }

    private IEnumerator RemoveItem(UseAvatarPowerUpItem targetItem)
    {
        targetItem.SetActiveSelectCursor(false);

        int index = this.itemList.FindIndex(ii => ii.Model.mstItemId == targetItem.Model.mstItemId);
        UseAvatarPowerUpItem removeItem = this.itemList[index];
        // The scroll offset is saved before removal so the view can be moved back near the same
        // spot after the grid is laid out again.
        Vector3 scrollItemPos = this.scrollView.transform.localPosition;
        // Detaching from the grid keeps the coming Reposition from counting this entry, since
        // Destroy only takes effect at the end of the frame.
        removeItem.gameObject.transform.parent = null;
        this.itemList.Remove(removeItem);

        Destroy(targetItem.gameObject);

        // Unity's overloaded equality makes a destroyed object compare equal to null, so this loop
        // waits frame by frame until the entry is really gone.
        while (targetItem != null)
        {
            yield return null;
        }

        bool isEmpty = this.itemList.Count <= 0;
        SetItemEmpty(isEmpty);
        if (isEmpty)
        {
            this.selectItem = null;
            this.useButton.isEnabled = false;
            yield break;
        }

        foreach (var item in this.itemList)
        {
            // Availability is recomputed for every remaining entry, because using an item changes
            // the avatar they are checked against.
            item.IsAvailable = item.Model.IsAvailable(this.avatar);
            item.UpdateView();
        }

        isEmpty = this.itemList.Count <= 0;
        SetItemEmpty(isEmpty);
        if (isEmpty)
        {
            this.selectItem = null;
            this.useButton.isEnabled = false;
            yield break;
        }

        this.grid.repositionNow = true;
        this.grid.Reposition();
        this.scrollView.ResetPosition();

        // The view is only moved back when there are more than seven entries and the removed one
        // sat beyond the seventh. Example: a saved x of -500 and an x of -100 after reset give
        // divX 400. With cellWidth 100 the view moves by -300, one cell short of where it was.
        if (this.itemList.Count > DisplayItemCount && index > DisplayItemCount)
        {
            Vector3 defaultScrollViewPos = this.scrollView.transform.localPosition;
            float divX = Math.Abs(scrollItemPos.x) - Math.Abs(defaultScrollViewPos.x);
            scrollItemPos.x = Math.Floor(divX) > 0 ? (divX - grid.cellWidth) : 0;
            scrollItemPos.y = 0;
            scrollItemPos.z = 0;
            this.scrollView.MoveRelative(-scrollItemPos);
        }

        // Removing an entry always ends the selection.
        this.selectItem = null;
        this.useButton.isEnabled = false;

        yield return true;
    }

    private void UpdateItem(UseAvatarPowerUpItem targetItem)
    {
        int index = this.itemList.FindIndex(ii => ii.Model.mstItemId == targetItem.Model.mstItemId);
        // Replaces the entry that has the same master id with the updated one.
        this.itemList[index] = targetItem;

        foreach(UseAvatarPowerUpItem item in this.itemList)
        {
            item.IsAvailable = item.Model.IsAvailable(this.avatar);
            item.UpdateView();
        }

        // If the used item is no longer available, the selection and the button are cleared.
        // Otherwise the item stays selected so it can be used again.
        if (!targetItem.Model.IsAvailable(this.avatar))
        {
            this.selectItem.SetActiveSelectCursor(false);
            this.selectItem = null;
            this.useButton.isEnabled = false;
        }
    }

    private void SetItemEmpty(bool isEmpty)
    {
        this.SetEmptyLabel(isEmpty);
        this.grid.gameObject.SetActive(!isEmpty);
        this.scrollBar.gameObject.SetActive(!isEmpty);
        this.scrollView.gameObject.SetActive(!isEmpty);
    }

    public void OnSkillTab()
    {       
        this.useButton.isEnabled = false;
        this.selectItem = null;
        this.selectType = ItemType.Skill;
        this.UpdateView();
    }

    public void OnAbilityTab()
    {       
        this.useButton.isEnabled = false;
        this.selectItem = null;
        this.selectType = ItemType.Ability;
        this.UpdateView();
    }

    public void OnUseButton()
    {
        // The button does nothing without a selection.
        if (this.selectItem == null) { return; }

        Model.MstItem mst = this.selectItem.Model.Mst;

        AttentionConfirmWindow confirm = AttentionConfirmWindow.GenerateYesNo(Localization.Format("UsePowerUpItemWindow.ConfirmUseItem.Message", mst.Name), mst.Description, "AttentionSmallConfirmWindow");
        // PowerUp is only requested after the user answers OK in the confirmation.
        confirm.onOK = (ConfirmWindow w) =>
        {
            this.avatar.PowerUp(this.selectItem.Model).Done(upValue =>
            {
                this.onPowerUp(this.avatar, this.selectItem.Model, upValue);

                // The amount is read after the power-up. Any left over keeps the entry and
                // refreshes it, and none left removes it.
                if (this.selectItem.Model.amount > 0)
                {
                    this.UpdateItem(this.selectItem);
                }
                else
                {
                    StartCoroutine(this.RemoveItem(this.selectItem));
                }
            }).Conflict(message =>
            {
                AvatarConfirmWindow avatatConfirm = AvatarConfirmWindow.GenerateOKAsButler(message);
                avatatConfirm.onOK = (ConfirmWindow c) =>
                {
                    // On a conflict the window closes first, and then the caller is notified
                    // through onConflictDialogClose.
                    this.Close();

                    if (this.onConflictDialogClose != null)
                    {
                        this.onConflictDialogClose();
                    }
                };
            })
            .WithLock(UIManager.LockType.Transparent).AddTo(this);
        };
    }
}

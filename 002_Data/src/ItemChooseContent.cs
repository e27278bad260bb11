/*
 * A draggable recipe item in the item choose dialog that the player drags from the list onto a
 * facility slot to start production. Press and release forward the recipe (or null) through
 * OnItemPress, and drag start, reset and release are reported through the other Action fields to
 * the owning dialog. While a drag is active, finger gestures move the item and, when it passes
 * over a matching facility object, OnSelection asks that slot to Utilize the recipe. The first
 * callback of Utilize turns on the remaining-count view and drops a product icon at the slot; the
 * second one ends with a release, either through OnRelease or, for the item's own plow field,
 * through ForceRelease.
 */
using UnityEngine;
using Model;
using System;

public class ItemChooseContent : UIDragDropItem
{
    UtilityFacilityBase facility;
    MstItemRecipe recipe;
    AvatarModel avatar;
    ItemModel item;

    /// <summary>
    /// True from drag start until the item is put back or force-released; gesture handling is
    /// ignored while it is false.
    /// </summary>
    bool isDraged = false;
    /// <summary>
    /// Becomes true once the drag passes over this item's own plow field; only after that do other
    /// plow fields offer their slots.
    /// </summary>
    bool isUtilizeActive = false;
    /// <summary>
    /// Stays false when the avatar collection lacks the skill the recipe needs, which greys the
    /// inventory icon.
    /// </summary>
    bool isSkillful = false;
    UIPanel parentMainPanel;
    /// <summary>
    /// Local position after the drag root reparenting and z reset, used to snap the item back.
    /// </summary>
    protected Vector3 startLocalPos;

    [SerializeField] InventoryItem inventory;
    [SerializeField] ItemChooseRemainNumber remainNumber;
    [SerializeField] GameObject amountLabel;
    [SerializeField] GameObject recognizer;
    [SerializeField] UIDragDropAnimation dragdropAnimation;

    public Action<MstItemRecipe> OnItemPress;
    public Action<ItemChooseContent> OnFieldDrop;
    public Action<ItemChooseContent> OnDragStart;
    public Action<ItemChooseContent> OnDragReset;
    public Action<ItemChooseContent> OnRelease;
    public Action<ItemChooseContent, bool> OnSelected;

    public MstItemRecipe Recipe { get { return recipe; } }

    public void Initialize(UtilityFacilityBase facility, MstItemRecipe recipe, AvatarModel avatar, UIPanel mainPanel)
    {
        this.facility = facility;
        this.recipe = recipe;
        this.avatar = avatar;
        parentMainPanel = mainPanel;

        // Only the first ingredient is shown and counted, so a recipe with an empty Ingredients
        // list cannot be initialized.
        var itemId = recipe.Ingredients[0].MstItemId;

        item = Game.User.Items.FindByMstID(itemId);

        inventory.Initialize(item);
        remainNumber.gameObject.SetActive(false);
        recognizer.SetActive(false);
        dragdropAnimation.enabled = false;

        isSkillful = recipe.isSkillOk(AvatarManager.Instance.Collection);

        if (!isSkillful)
        {
            inventory.SetColor(Color.gray);
        }
    }

    /// <summary>
    /// Pressing sends the recipe and releasing sends null, so the listener can show and hide detail
    /// from the same callback.
    /// </summary>
    protected void OnPress(bool isPressed)
    {
        base.OnPress(isPressed);

        if (isPressed)
        { 
            if (OnItemPress != null)
            {
                OnItemPress(recipe);
            }
        }
        else
        {
            if(OnItemPress != null)
            {
                OnItemPress(null);
            }
        }
    }

    //drag dropが始まるとここに来る
    protected override void OnDragDropStart()
    {
        // Mirrors the base drag start, but records startLocalPos and turns on the gesture
        // recognizer so finger drags are handled while the item is held.
        if (!draggedItems.Contains(this))
            draggedItems.Add(this);

        if (mButton != null) mButton.isEnabled = false;
        else if (mCollider != null) mCollider.enabled = false;

        mParent = mTrans.parent;
        mRoot = NGUITools.FindInParents<UIRoot>(mParent);

        if (UIDragDropRoot.root != null) mTrans.parent = UIDragDropRoot.root;

        UnityEngine.Vector3 localPosition = mTrans.localPosition;
        // Flattening z keeps the dragged item on the UI plane after it moves under the drag root.
        localPosition.z = 0f;
        mTrans.localPosition = localPosition;
        NGUITools.MarkParentAsChanged(gameObject);

        startLocalPos = mTrans.localPosition;
        isDraged = true;
        recognizer.SetActive(true);

        if (OnDragStart != null)
        {
            OnDragStart(this);
        }
    }

    protected override void OnDragDropMove(Vector2 delta)
    {
        base.OnDragDropMove(delta);
    }

    //ドラッグしてたのを止めると来る
    //OnDragDropStopでは上手くいかないので(mDragingで計算してるから)
    protected override void OnDragDropRelease(GameObject surface)
    {
        // Dropping anywhere other than the dialog's own panel counts as a release; dropping back
        // on the panel resets the item to where the drag began.
        if (surface != parentMainPanel.gameObject)
        {
            if (OnRelease != null)
            {
                OnRelease(this);
            }
        }
        else
        {
            if (OnDragReset != null) 
            {
                OnDragReset(this);
            }

            transform.localPosition = startLocalPos;

            isDraged = false;
            recognizer.SetActive(false);
        }
        

        // Runs in both branches, so NGUI finishes its own release after this class's handling.
        base.OnDragDropRelease(surface);
    }

    // ItemChooseContentの上にあったオブジェクトが相手
    public void OnFingerGestureDrag( DragGesture gesture )
	{
        if (!isDraged)
        {
            return;
        }

        // Started reports a drop to the field, Updated tries the object under the finger and
        // follows the first finger, and Ended does nothing.
        switch (gesture.Phase)
        {
            case ContinuousGesturePhase.Started:
                {
                    OnDropToFiled();
                    break;
                }

            case ContinuousGesturePhase.Updated:
                {
                    if (gesture.Selection != null)
                    {
                        OnSelection(gesture.Selection);
                    }

                    var finger = gesture.Fingers[0];
                    UpdatePosition(finger.Position);
                    break;
                }
            case ContinuousGesturePhase.Ended:
                {
                    break;
                }
        }
    }

    // ドラッグ&ドロップでフィールドにドロップ
    public void OnDropToFiled() {

        if (OnFieldDrop != null)
        {
            OnFieldDrop(this);
        }
    }

    public void ActivateRemainNumber()
    {
        // Only the first call builds the view; later calls return early, so repeated successes
        // keep one avatar control.
        if (remainNumber.gameObject.activeSelf)
        {
            return;
        }

        remainNumber.Initialize(item, avatar);
        remainNumber.gameObject.SetActive(true);
        amountLabel.gameObject.SetActive(false);
    }

    void OnSelection(GameObject go)
    {
        FacilitySlot slot = null;
        bool isPieceOfTypeStock = false;

        // Plow fields: a slot is taken only after the drag has first touched this item's own
        // field, then from any plow field under the finger.
        if (facility is PlowFieldFacility)
        {

            var plowField = go.GetComponent<PlowFieldFacility>();

            if (plowField != null)
            {
                if (facility == plowField)
                {
                    isUtilizeActive = true;
                }

                if (isUtilizeActive)
                {
                    slot = plowField.FacilitySlot;
                }
            }

        }
        else if (facility is StockFarmFacility)
        {
            slot = go.GetComponent<StockSlot>();

            if (slot != null)
            {
                // A stock slot of a different facility instance is ignored even if it is the same
                // facility type.
                if (facility.Model.id != slot.Facility.Model.id)
                {
                    return;
                }
            }

            isPieceOfTypeStock = true;
        }

        if( slot == null || !slot.IsWaiting )
        {
            return;
        }

        // Both branches also require the slot's facility to share the master facility id and the
        // slot to be waiting.
        if( facility.Model.mstFacilityId != slot.Facility.Model.mstFacilityId )
        {
            return;
        }

        slot.Utilize(recipe, avatar, isPieceOfTypeStock,
            () => {
                ActivateRemainNumber();

                inventory.UpdateAmount();
                remainNumber.UpdateCount();


                var to = IconLauncher.Instance.WorldToUIPoint(slot.transform);
                var item = MstItem.FindById(recipe.Ingredients[0].MstItemId);
                // An amount of -1 drops a product icon at the slot, shown at its UI position.
                IconLauncher.Instance.CreateFallProductIcon(to, -1, item.ImagePath);

                if( OnSelected != null )
                {
                    OnSelected(this,true);
                }
            },
            ()=> {
                // For a plow field the choose dialog reopens there; when that field is this item's
                // own facility the drag ends through ForceRelease, and OnRelease and OnSelected
                // are not called.
                if (facility is PlowFieldFacility)
                {
                    var plowField = go.GetComponent<PlowFieldFacility>();
                    plowField.AgainOpenChooseDialog(avatar);

                    if (plowField == facility)
                    {
                        ForceRelease(go);
                        return;
                    }
                }

                if (OnRelease != null)
                {
                    OnRelease(this);
                }

                if (OnSelected != null)
                {
                    OnSelected(this, false);
                }
            },
            null);
    }

    /// <summary>
    /// Resets the drag by hand and calls the base release directly, skipping this class's
    /// OnDragDropRelease so OnRelease and OnDragReset are not fired.
    /// </summary>
    void ForceRelease(GameObject surface)
    {
        transform.localPosition = startLocalPos;

        isDraged = false;
        recognizer.SetActive(false);
        dragdropAnimation.ForceReleaseAnimation();
        mDragging = false;

        isUtilizeActive = false;

        base.OnDragDropRelease(surface);
    }

    void UpdatePosition(Vector3 fingerPosition)
    {
        // The finger's screen position is mapped through the UI camera so the item stays under the
        // finger.
        transform.position = UICamera.mainCamera.ScreenToWorldPoint(fingerPosition);
    }


}

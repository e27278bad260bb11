/*
 * One draggable recipe entry, showing its product from the user's inventory, greyed when the skill
 * check fails. A press reports the recipe and a release reports null. Dragging follows NGUI's
 * drag-drop flow. A drop on a ProduceStock reports the recipe for production. After any drop the
 * entry returns to where the drag started, and then the release callback fires.
 */
using UnityEngine;
using Model;

public class ProduceItemContent : UIDragDropItem
{
    MstItemRecipe recipe;

    ItemModel item;

	protected Vector3 startLocalPos;

    [SerializeField]
    InventoryItem inventory;

    public System.Action<MstItemRecipe> OnItemPress;

    public System.Action<ProduceItemContent> OnDragStart;

    public System.Action<Vector3> OnDragMove;

    public System.Action<ProduceItemContent> OnRelease;

    public System.Action<MstItemRecipe> OnStartProduce;

    public void Initialize(MstItemRecipe recipe, bool isSkillOk)
    {
        this.recipe = recipe;
        var productId = recipe.ProductId;
        item = Game.User.Items.FindByMstID(productId);
        inventory.Initialize(item);
        if(! isSkillOk){
            inventory.SetColor(Color.gray);
        }
    }

    protected void OnPress(bool isPressed)
    {
        // Runs the base press handling first, then tells the dialog which recipe to show, or null
        // to hide the detail.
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
            if (OnItemPress != null)
            {
                OnItemPress(null);
            }
        }
    }

    /// <summary>
    /// Disables the button, or failing that the collider, so the dragged entry stops taking clicks.
    /// It moves the entry under the drag root when one exists and flattens its z to 0.
    /// </summary>
    protected override void OnDragDropStart ()
    {
        if (!draggedItems.Contains(this))
        {
            draggedItems.Add(this);
        }

        if (mButton != null)
        {
            mButton.isEnabled = false;
        }
        else if (mCollider != null)
        {
            mCollider.enabled = false;
        }

        mParent = mTrans.parent;
        mRoot = NGUITools.FindInParents<UIRoot>(mParent);

        if (UIDragDropRoot.root != null)
        {
            mTrans.parent = UIDragDropRoot.root;
        }

        Vector3 pos = mTrans.localPosition;
        pos.z = 0f;
        mTrans.localPosition = pos;

        NGUITools.MarkParentAsChanged(gameObject);

		// mDragStartOffsetは Workbenchへの移動が出来ないので使わない、という方法はモドキ
        startLocalPos = mTrans.localPosition;
        
        if(OnDragStart != null)
            OnDragStart(this);
    }
    
    protected override void OnDragDropMove (Vector2 delta)
    {
        if (OnDragMove != null)
        {
            OnDragMove(delta);
        }

        base.OnDragDropMove (delta);
    }
    
    protected override void OnDragDropRelease (GameObject surface)
    {
        // Production starts only when the surface has a ProduceStock; drops on nothing or on other
        // objects just log.
        if (surface == null)
        {
            Debug.Log("collider none.");
        }
        else
        {
            if(surface.GetComponent<ProduceStock>() == null){
                Debug.Log("not surface 'ProduceStock'");
            }else if (OnStartProduce != null)
            {
                OnStartProduce(recipe);
            }
        }

        // The entry goes back to its start position whether or not production started, before
        // OnRelease and the base release run.
        transform.localPosition = startLocalPos;        
        
        if(OnRelease != null)
            OnRelease(this);

        base.OnDragDropRelease(surface);
    }

    void UpdatePosition(Vector3 fingerPosition)
    {
        transform.position = UICamera.mainCamera.ScreenToWorldPoint(fingerPosition);
    }
    
    /// <summary>
    /// Toggles the collider and the tint together. Enabling sets white even for an entry that
    /// Initialize greyed for a failed skill check.
    /// </summary>
    public void SetActiveItem(bool flag){
        GetComponent<Collider>().enabled = flag;
        if(flag){
            inventory.SetColor(Color.white);
        }else{
            inventory.SetColor(Color.gray);            
        }
    }
}

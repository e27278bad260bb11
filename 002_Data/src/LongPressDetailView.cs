/*
 * Opens a detail popup for an item, costume, color picker or facility while the attached widget is
 * held down, and closes it when the press ends or turns into a drag. One of the Initialize
 * overloads must run first to set the mode and the matching master record. Awake hooks OnLongTap
 * to a UILongPress component. OnLongTap builds the popup for the current mode, parents it under
 * the nearest BaseUI above this object and fills it from the stored record. OnPress and OnDrag
 * close it through the longPressing flag.
 */
using Model;

using UnityEngine;

public class LongPressDetailView : MonoBehaviour
{
	[SerializeField] private Transform target;
	[SerializeField] private Transform topDisplay;
	[SerializeField] private Transform bottomDisplay;
	[SerializeField] private float duration = 0.35f;

	/// <summary>
	/// Overwritten in Awake with the UILongPress on this GameObject, or with a newly added one if
	/// there is none.
	/// </summary>
	[SerializeField] private UILongPress longPress;
	[SerializeField] private Vector2 scrollPlayValue;

	/// <summary>
	/// Replaced by the nearest parent BaseUI each time the popup opens.
	/// </summary>
	[SerializeField] private BaseUI rootUI;
	[SerializeField] private BaseUI detailUI;
	
	/// <summary>
	/// Defaults to Item, so a popup opened before any Initialize call takes the Item path with a
	/// null mstItem.
	/// </summary>
	private Mode mode = Mode.Item;
	private MstItem mstItem;
    private MstCostume mstCostume;
    private MstFacility mstFacility;

    private EventDelegate longPressEventDelegate;
    /// <summary>
    /// True only when Awake added the UILongPress itself, so OnDestroy removes only a component
    /// this script created.
    /// </summary>
    private bool added;
    /// <summary>
    /// Set by OnLongTap and cleared on release or drag; a release closes the popup only while this
    /// is true.
    /// </summary>
    private bool longPressing;

    private enum Mode
    {
	    Item,
	    ParamUpItem,
        Costume,
        ColorPicker,
        Facility,
    }

    /// <summary>
    /// Each source overload sorts by kind: an item becomes ParamUpItem when it is an ability or
    /// skill item, and Item otherwise. A costume becomes Costume and a decoration becomes Facility.
    /// If no kind flag is set, the mode and records from an earlier call stay as they were.
    /// </summary>
    public void Initialize(MstCityOrderRequest order)
    {
	    if (order.IsItem)
	    {
            if (order.MstItem.IsAbilityItem || order.MstItem.IsSkillItem) mode = Mode.ParamUpItem;
            else mode = Mode.Item;
            mstItem = order.MstItem;
	    }
	    else if(order.IsCostume)
	    {
		    mode = Mode.Costume;
		    mstCostume = order.MstCostume;
	    }
	    else if (order.IsDecoration)
	    {
		    mode = Mode.Facility;
		    mstFacility = order.MstFacility;
	    }
	    
    }

    public void Initialize(TradeShipProductContainerModel productModel)
    {
	    if (productModel.IsItem)
	    {
		    if (productModel.MstItem.IsAbilityItem || productModel.MstItem.IsSkillItem) mode = Mode.ParamUpItem;
		    else mode = Mode.Item;

		    mstItem = productModel.MstItem;
	    }
	    else if (productModel.IsCostume)
	    {
		    mode = Mode.Costume;
		    mstCostume = productModel.MstCostume;
	    }
	    else if (productModel.IsDecoration)
	    {
		    mode = Mode.Facility;
		    mstFacility = productModel.MstFacility;
	    }
    }

    public void Initialize(MstCityProduct product)
    {
	    if (product.IsItem)
	    {
		    if (product.MstItem.IsAbilityItem || product.MstItem.IsSkillItem) mode = Mode.ParamUpItem;
		    else mode = Mode.Item;
		    mstItem = product.MstItem;
	    }
	    else if (product.IsCostume)
	    {
		    mode = Mode.Costume;
		    mstCostume = product.MstCostume;
	    }
	    else if(product.IsDecoration)
	    {
		    mode = Mode.Facility;
		    mstFacility = product.MstFacility;
	    }
    }

    /// <summary>
    /// Same as the MstCityProduct overload, except that a costume selects ColorPicker instead of
    /// Costume.
    /// </summary>
    public void InitializeWithColorPicker(MstCityProduct product)
    {
	    if (product.IsItem)
	    {
            if (product.MstItem.IsAbilityItem || product.MstItem.IsSkillItem) mode = Mode.ParamUpItem;
            else mode = Mode.Item;
            mstItem = product.MstItem;
	    }
	    else if(product.IsCostume)
	    {
		    mode = Mode.ColorPicker;
		    mstCostume = product.MstCostume;
	    }
	    else if(product.IsDecoration)
	    {
		    mode = Mode.Facility;
		    mstFacility = product.MstFacility;
	    }
    }

    public void Initialize(MstCitySouvenir souvenir)
    {
	    if (souvenir.IsCostumePattern)
	    {
		    mode = Mode.Costume;
		    // A costume-pattern souvenir reaches its costume in two steps: from ProductId to the
		    // item, then from that item's Id to the costume by pattern. Only mstCostume is read
		    // later in Costume mode.
		    mstItem = MstItem.FindById(souvenir.ProductId);
		    mstCostume = MstCostume.FindByPatternID(mstItem.Id);
	    }
	    else if(souvenir.IsDecorationFacility)
	    {
		    mode = Mode.Facility;
		    mstFacility = MstFacility.FindByID(souvenir.ProductId);
	    }
    }

    public void Initialize(MstItem mstItem)
    {
	    this.mstItem = mstItem;
	    if (mstItem.IsAbilityItem || mstItem.IsSkillItem) mode = Mode.ParamUpItem;
	    else mode = Mode.Item;
    }

    public void Initialize(MstCostume mstCostume)
    {
	    this.mstCostume = mstCostume;
	    mode = Mode.Costume;
    }

    public void Initialize(MstFacility mstFacility)
    {
	    this.mstFacility = mstFacility;
	    mode = Mode.Facility;
    }
   
    private void Awake()
    {
	    longPress = GetComponent<UILongPress>();
	    if(longPress == null)
	    {
		    added = true;
		    longPress = gameObject.AddComponent<UILongPress>();
	    }
	    
	    longPress.duration = duration;
	    // The handler is bound by method name, so renaming OnLongTap breaks the hookup without a
	    // compile error.
	    longPressEventDelegate = new EventDelegate(this, "OnLongTap");
	    // With this off, the handler is wired to fire only after the held duration rather than on
	    // the initial press.
	    longPress.sendEventOnPress = false;
	    longPress.onPressedEvent.Add(longPressEventDelegate);
    }


    public void OnLongTap(float pressedTime)
    {
	    longPressing = true;
        OpenDetailUI();
	}

    /// <summary>
    /// On release it closes a popup opened by a long tap and switches the long-press component back
    /// on after a drag turned it off.
    /// </summary>
    private void OnPress(bool press)
    {
        if (!press)
        {
            if (longPressing)
            {
                longPressing = false;
                CloseDetailUI();
            }
            longPress.enabled = true;
        }
    }

    private void OnDrag(Vector2 delta)
    {
        if (longPressing)
        {
            longPressing = false;
            CloseDetailUI();
        }
        // Disabling it for the rest of the gesture keeps a drag from opening the popup;
        // OnPress(false) re-enables it.
        longPress.enabled = false;
    }

    private void OpenDetailUI()
    {
        // A popup that is already open is left as is, so repeated long taps never stack a second
        // one.
        if (detailUI != null) return;
        CreateDetailUI();

        rootUI = GetComponentInParent<BaseUI>();
        rootUI.AddChild(detailUI, true);
        InitializeDetailUI();

        // Depth is set one above the root's maximum so the popup sits over the root's other
        // children.
        detailUI.BaseDepth = rootUI.MaxDepth + 1;
        detailUI.Open();
    }

    private void CreateDetailUI()
    {
	    switch (mode)
	    {
		    case Mode.Item:
			    detailUI = SingletonBehaviour<UIManager>.Instance.GenerateUI<InventoryItemDetailUI>("InventoryItemDetailUI");
			    break;
		    case Mode.ParamUpItem:
			    detailUI = SingletonBehaviour<UIManager>.Instance.GenerateUI<ParamUpItemDetailUI>("ParamUpItemDetailUI");
			    break;
		    case Mode.Costume:
			    detailUI =
				    SingletonBehaviour<UIManager>.Instance.GenerateUI<CostumeDetailView>("CostumeDetailView");
			    break;
		    case Mode.ColorPicker:
			    detailUI =
				    SingletonBehaviour<UIManager>.Instance.GenerateUI<CostumeColorPicker>("CostumeColorPicker");
			    break;
		    case Mode.Facility:
			    detailUI = SingletonBehaviour<UIManager>.Instance.GenerateUI<FacilityDetailUI>("FacilityDetailUI");
			    break;
	    }
    }

    private void InitializeDetailUI()
    {
	    var maximumOffset = new Vector3(0, 166f, 0);
	    var minimumOffset = new Vector3(0, -164f, 0);
	    // The offset is chosen from the widget's screen position. Below the screen's vertical
	    // middle it gets +166 on y; at or above the middle it gets -164.
	    var willOverflow = UIManager.WorldToScreenPoint(transform.position).y < Screen.height / 2;
	    var offset = willOverflow ? maximumOffset : minimumOffset;
	    
	    switch (mode)
	    {
		    case Mode.Item:
			    (detailUI as InventoryItemDetailUI).Initialize(mstItem, transform, offset);
			    break;
		    case Mode.ParamUpItem:
			    (detailUI as ParamUpItemDetailUI).Initialize(mstItem, transform, offset);
			    break;
		    case Mode.Costume:
			    (detailUI as CostumeDetailView).Initialize(mstCostume,transform, CostumeDetailView.ShowType.Description);
			    (detailUI as CostumeDetailView).offset = offset;
			    break;
		    case Mode.ColorPicker:
			    // The picker receives the user's owned costume entry found for the master costume,
			    // not the master record itself.
			    var costumeTable = Game.User.Costumes;
			    var costumeItem = costumeTable.FindByMstCostume(mstCostume);
			    (detailUI as CostumeColorPicker).Initialize(costumeItem, transform);
			    (detailUI as CostumeColorPicker).offset = new Vector2(0, 60);
			    (detailUI as CostumeColorPicker).OnColorSelected = (MstCostume costume, MstCostumeColor color) =>
			    {
				    // Picking the color already shown closes the mannequin panel and clears the
				    // selection. Any other color opens the panel for it and becomes currentColor.
				    if (color == currentColor)
				    {
					    (detailUI as CostumeColorPicker).CloseMannequinPanel();
					    (detailUI as CostumeColorPicker).ResetSelectColor();
					    currentColor = null;
				    }
				    else
				    {
					    (detailUI as CostumeColorPicker).OpenMannequinPanel(costume, color);
					    currentColor = color;
				    }
				    
			    };
			    (detailUI as CostumeColorPicker).ResetSelectColor();
			    break;
		    case Mode.Facility:
			    (detailUI as FacilityDetailUI).Initialize(mstFacility, transform, offset);
			    break;
		    default:
			    break;
	    }
    }

    private void CloseDetailUI()
    {
        if (detailUI != null)
        {
            detailUI.Close();
            // Clearing the reference lets the next long tap build a fresh popup past the guard in
            // OpenDetailUI.
            detailUI = null;
        }
    }

    /// <summary>
    /// Holds the color currently shown by the picker's mannequin panel and is compared on each
    /// selection.
    /// </summary>
    private MstCostumeColor currentColor;

    private void OnDestroy()
    {
	    // The delegate is removed before the component is destroyed, so a UILongPress that came
	    // with the prefab keeps no handler pointing to this object.
	    longPress.onPressedEvent.Remove(longPressEventDelegate);
	    if (added)
	    {
		    Destroy(longPress);
	    }
    }
}

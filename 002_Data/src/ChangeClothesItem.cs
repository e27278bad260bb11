/*
 * Shows one costume in a list: it creates an InventoryCostumeItem icon under iconPos, shows the
 * owned amount and a check mark for selection, and reports taps and long presses through
 * callbacks. LongPressEvent marks a long press and reports its start with true. Release or drag
 * reports its end with false only once. Dragging also disables the UILongPress component until the
 * next release, so a drag cannot become a long press.
 */
using UnityEngine;

public class ChangeClothesItem : MonoBehaviour
{
    public System.Action<ChangeClothesItem> OnTapCallback { get; set; }
    public System.Action<ChangeClothesItem, bool> OnLongPressCallback { get; set; }

    [SerializeField]
    private GameObject checkMark;

    [SerializeField]
    private Prefab iconPrefab;

    [SerializeField]
    private GameObject iconPos;


    private UILongPress longPress;

    private int amount;

    private InventoryCostumeItem inventoryCostumeItem;
    private CostumeItemModel costumeItem;
    public CostumeItemModel CostumeItem { get { return this.costumeItem; } } 

    private bool longPressing = false;

    void Awake()
    {
        longPress = GetComponent<UILongPress>();
    }
    /// <summary>
    /// The check mark starts hidden, and the amount is taken from the costume's total before the
    /// label is written.
    /// </summary>
    public void Initialize( CostumeItemModel costume )
    {
        costumeItem = costume;

        amount = costume.TotalAmount;

        checkMark.gameObject.SetActive( false );

        InstantiateItem();
        inventoryCostumeItem.Initialize( this.costumeItem );
        SetAmountLabel();
    }

    

    private void SetAmountLabel()
    {
        string amountString;
        if (this.costumeItem.MstCostume.IsDefaultCostume)
        {
            // A default costume shows localized text instead of a number, and its amount is set to
            // int.MaxValue.
            this.amount = int.MaxValue;
            amountString = Localization.Get("Common.DefaultCostume.Amount");
        }
        else
        {
            amountString = this.amount.ToString();
        }


        if (this.inventoryCostumeItem)
        {
            this.inventoryCostumeItem.SetAmountLabelText(amountString);
        }
    }

    private void InstantiateItem()
    {
        // The icon is created only once, so calling Initialize again reuses it.
        if ( inventoryCostumeItem == null )
        {
            inventoryCostumeItem = Util.InstantiateTo<InventoryCostumeItem>( iconPos, iconPrefab );
        }
    }

    public void SetActiveSelectCursor( bool isActive )
    {
        if (checkMark == null)
        {
            Debug.LogError("ChangeClothesItem.checkMark is null.");
        }
        checkMark.gameObject.SetActive( isActive );
    }


    /// <summary>
    /// plusNum may be negative: an amount of 3 followed by ChangeCount(-1) shows "2".
    /// </summary>
    public void ChangeCount( int plusNum )
    {
        amount += plusNum;
        SetAmountLabel();
    }

    public void OnTap()
    {
        if ( OnTapCallback != null )
        {
            OnTapCallback( this );
        }
    }

    public void LongPressEvent( float pressedTime )
    {
        if ( this.CostumeItem == null ) return;

		longPressing = true;

        if ( OnLongPressCallback != null )
        {
            this.OnLongPressCallback( this, true );
        }
    }

	/// <summary>
	/// Runs on release: it ends any long press in progress and turns the long-press detector back
	/// on after a drag turned it off.
	/// </summary>
	void OnPress(bool isDown)
	{
		if ( isDown == false ) {

			if( longPressing ) {
				longPressing = false;
				
				if ( OnLongPressCallback != null )
				{
					this.OnLongPressCallback( this, false );
				}
			}

			longPress.enabled = true;
		}
	}
	
	/// <summary>
	/// A drag ends a long press in progress and stops the detector from firing until release.
	/// </summary>
	void OnDrag()
	{
		if( longPressing ) {
			longPressing = false;
			
			if ( OnLongPressCallback != null )
			{
				this.OnLongPressCallback( this, false );
			}
		}

		longPress.enabled = false;
	}
}

/*
 * One cell of the product picker's scroller, showing either an inventory item or a costume.
 * Initialize fills the cell, and the ItemModel and CostumeItemModel properties return whichever
 * one it holds. Taps and long presses are reported through OnTap and OnLongPress. OnPress and
 * OnDrag close out a long press so that OnLongPress(false) follows every OnLongPress(true).
 */
using UnityEngine;
using System;
using UniRx;
using UniPromise;

/// 商品陳列ウィンドウ内の、スクローラに表示するセルの一つ
public class KioskInventoryItem : MonoBehaviour
{

	#region property

	[SerializeField]
	Prefab costumePrefab;
	[SerializeField]
	GameObject costumeIconPos;

	[SerializeField]
	GameObject selectItem;

	[SerializeField]
	UILongPress longPress;

	InventoryItem inventoryItem;
	InventoryCostumeItem inventoryCostumeItem;

    public Action<KioskInventoryItem> OnTap;
	public Action<KioskInventoryItem, bool> OnLongPress;
    bool longPressing = false;

	#endregion

	#region public method

    public ItemModel ItemModel
    {
        get
        {
            if (inventoryItem == null)
            {
                return null;
            }
            return inventoryItem.Item;
        }
    }

    public CostumeItemModel CostumeItemModel
    {
        get
        {
            if (inventoryCostumeItem == null)
            {
                return null;
            }
            return inventoryCostumeItem.CostumeItem;
        }
    }

	public void Initialize(KioskItemViewModel kioskItem)
	{
		// Item data takes precedence; with neither model set, the cell keeps its previous
		// contents.
		if (kioskItem.ItemModel != null) {
			Initialize (kioskItem.ItemModel);
		} else if (kioskItem.CostumeItemModel != null) {
			Initialize (kioskItem.CostumeItemModel);
		}
	}

	public void Initialize(ItemModel item)
	{
		this.inventoryItem = GetComponent<InventoryItem>();
		this.inventoryItem.Initialize(item);
		this.inventoryCostumeItem = null;
	}

	public void Initialize(CostumeItemModel costume)
	{
		// The costume icon is instantiated once and reused when the cell is reinitialised, and
		// clearing inventoryItem makes ItemModel return null.
		this.InstantiateCostumeItem (costume);
		this.inventoryCostumeItem.Initialize(costume);
		this.inventoryItem = null;
	}

	void InstantiateCostumeItem(CostumeItemModel costume)
	{
		// Recycled cells keep their first costume instance instead of stacking new ones.
		if (inventoryCostumeItem != null) {
			return;
		}
		inventoryCostumeItem = Util.InstantiateTo<InventoryCostumeItem> (costumeIconPos, costumePrefab);
	}

	public void KioskSelectItem()
	{
        SetActiveSelectCursor(true);
        if (OnTap != null)
        {
            OnTap(this);
        }
	}

    public void SetActiveSelectCursor(bool isActive)
    {
        selectItem.SetActive(isActive);
    }

	public void LongPressEvent(float pressedTime)
	{
        longPressing = true;
        if (OnLongPress != null)
        {
            OnLongPress(this, true);
        }
	}

    /// <summary>
    /// On release, any active long press ends with OnLongPress(false), and the long-press component
    /// is re-enabled after a drag disabled it.
    /// </summary>
    void OnPress(bool isDown)
    {
        if (longPress == null)
        {
            return;
        }

        if (!isDown)
        { // 離す直前に共通で通る
            if (longPressing)
            {
                longPressing = false;
                if (OnLongPress != null)
                {
                    OnLongPress(this, false);
                }
            }
            longPress.enabled = true;
        }
    }

    /// <summary>
    /// A drag cancels any long press and disables detection, so scrolling cannot start a long press
    /// until the finger is released.
    /// </summary>
    void OnDrag()
    {
        if (longPress == null)
        {
            return;
        }

        if (longPressing)
        {
            longPressing = false;
            if (OnLongPress != null)
            {
                OnLongPress(this, false);
            }
        }
        longPress.enabled = false;
    }

	#endregion
}

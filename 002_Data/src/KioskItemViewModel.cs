/*
 * Wraps either one inventory item or one costume for a kiosk entry. Each constructor sets one
 * model and leaves the other null, and MstId returns the item's master id or the costume's master
 * id, throwing when both are null.
 */
using System;

public class KioskItemViewModel
{
    private ItemModel item;
    private CostumeItemModel costumeItem;

    public KioskItemViewModel(ItemModel item)
    {
        this.item = item;
        costumeItem = null;
    }

    public KioskItemViewModel(CostumeItemModel costumeItem)
    {
        item = null;
        this.costumeItem = costumeItem;
    }

    public ItemModel ItemModel
    {
        get
        {
            return item;
        }
    }

    public CostumeItemModel CostumeItemModel
    {
        get
        {
            return costumeItem;
        }
    }

    public int MstId
    {
        get
        {
            if (item != null)
            {
                return item.mstItemId;
            }
            if (costumeItem != null)
            {
                return costumeItem.MstCostume.Id;
            }
            // Reached only when the model given to the constructor was itself null.
            throw new Exception("invalid KioskItemViewModel.");
        }
    }
}

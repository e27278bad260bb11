/*
 * Wraps one owned product, either a plain item or a single color of a costume, so callers can read
 * and lower its amount the same way.
 */
using Model;
using UnityEngine;

public class ProductItem
{
	ItemModel item;
	CostumeItemModel costumeItem;
	MstCostumeColor mstCostumeColor;

	public ProductItem(Model.MstItem mstItem)
	{
		item = Game.User.Items.FindByMstID(mstItem.Id);
	}
	
	public ProductItem(MstCostume mstCostume, MstCostumeColor mstCostumeColor)
	{
		this.mstCostumeColor = mstCostumeColor;
		costumeItem = Game.User.Costumes.FindByMstCostume(mstCostume);
	}

	public int Amount()
	{
		int amount = 0;

		// A found item takes precedence; when both lookups gave null, Amount returns 0 and
		// Decrease does nothing.
		if(item != null)
		{
			amount = item.amount;
		}
		else if(costumeItem != null)
		{
			amount = costumeItem.AmountOfColor(mstCostumeColor);
		}

		return amount;
	}

	public void Decrease(int amount)
	{
		if(item != null)
		{
			item.DecreaseAmount(amount);
		}
		else if(costumeItem != null)
		{
			costumeItem.DecreaseAmount(mstCostumeColor, amount);
		}
	}
}

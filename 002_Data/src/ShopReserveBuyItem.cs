/*
 * Holds a shop entry reserved for a field object together with the owned count read at
 * construction. Money, Crystal and IsCrystalOnly therefore quote prices for that count even if
 * ownership changes later.
 */
using UniLinq;

public class ShopReserveBuyItem
{
	private FieldObject reserveObj;
	private Model.MstShop mstShop;
	private int havingAmount;
	public bool paidByCrystal = false;

	public ShopReserveBuyItem(FieldObject obj, Model.MstShop mstShop)
	{
		this.reserveObj = obj;
		this.mstShop = mstShop;

		// Animals are counted by summed capacity of matching facilities, and other entries by
		// owned facility count.
		if (this.mstShop.Category == Model.MstShop.Categories.Animal)
		{
			var faclities = Game.User.Facilities.FindAll(f => f.mstFacilityId == mstShop.PurchasableId);
			this.havingAmount = faclities.Sum(f => f.Capacity);
		}
		else
		{
			this.havingAmount = Game.User.AmountOfHavingFacility(mstShop.PurchasableId);
		}
	}

	public int Money
	{
		get
		{
			return this.mstShop.Price(this.havingAmount);
		}
	}

	public int Crystal
	{
		get
		{
			return this.mstShop.Crystal(this.havingAmount);
		}
	}

	public bool IsCrystalOnly
	{
		get
		{
			return this.mstShop.IsCrystalOnly(this.havingAmount);
		}
	}

	public Model.MstShop MstShop
	{
		get
		{
			return mstShop;
		}
	}

	public FieldObject ReserveObj
	{
		get
		{
			return reserveObj;
		}
	}
}

/// <summary>
/// Describes bundled item sales and looks them up by store product id in Game.Opr.assortmentSales;
/// MaxDiscount compares each sale's basePrice with its in-app product price to find the largest
/// saving.
/// </summary>
public class OprAssortmentItem
{
	public int mstItemId;
	public int amount;
}

public class OprAssortmentSale
{
	public string productId;
  	public GameTime startAt;
	public GameTime endAt;
	public int basePrice;
	//実際の価格
	public int money;
	public OprAssortmentItem[] assortmentItems;
	
	
	public static bool ExistsSale(string productId) {
		// A null list means there are no sales, so the lookups answer false or null instead of
		// throwing.
		if (Game.Opr.assortmentSales == null) { return false; }
		return Game.Opr.assortmentSales.Exists(s => s.productId == productId);
	}

	public static OprAssortmentSale GetSale(string productId) {
		if (Game.Opr.assortmentSales == null) { return null; }
		return Game.Opr.assortmentSales.Find(s => s.productId == productId);
	}

	public static int MaxDiscount() {
		var assortmentDiscount = 0;
		if (Game.Opr.assortmentSales == null) { return assortmentDiscount; }
		foreach (var assortment in Game.Opr.assortmentSales) {
			//productIdをもとにInAppProductをとってくる
			var mstProduct = Model.MstInAppProduct.FindByProductID(assortment.productId);
			if (mstProduct == null) { continue; }
			//割引額を求める
			var discount = assortment.basePrice - mstProduct.Price;
			if(assortmentDiscount < discount) {
				assortmentDiscount = discount;
			}
		}
		return assortmentDiscount;
	}
}

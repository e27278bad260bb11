/// <summary>
/// 決済초회구입 할인정보
/// </summary>
[System.Serializable]
public class OprFirstCrystalSale {
	/// <summary>
	/// 解放する１つ前のルビー購入ID
	/// </summary>
	public string beforeProductId;

	/// <summary>
	/// 解放するルビー購入ID
	/// </summary>
	public string afterProductId;

	public const int PurchasableCount = 1;


	/// <summary>
	/// 解放後のInAppProduct IDに当たるものを格納しているか
	/// </summary>
	public static bool IsSaleAfterProduct(string afterProductId) {
		return Game.Opr.firstCrystalSales.Exists( p => p.afterProductId == afterProductId);
	}

	/// <summary>
	/// ProductIdによって探す関数
	/// </summary>
	public static OprFirstCrystalSale FindByBeforeProductId(string beforeProductId) {
		// List Find returns the first match, or null when no entry matches, so callers must handle
		// a missing sale.
		return Game.Opr.firstCrystalSales.Find(p => p.beforeProductId == beforeProductId);
	}

	public static OprFirstCrystalSale FindByAfterProductId(string afterProductId) {
		return Game.Opr.firstCrystalSales.Find(p => p.afterProductId == afterProductId);
	}

	/// <summary>
	/// 開催しているか
	/// </summary>
	public static bool IsCrystalCampaign {
		get {
			foreach(var sale in Game.Opr.firstCrystalSales) {
				// An entry counts only while Game.User reports its after product as still active
				// for the current user.
				if (Game.User.IsFirstCrystalSaleActive(sale.afterProductId)) { return true; }
			}
			return false; 
		}
	}

	/// <summary>
	/// 増加割合（％）
	/// </summary>
	public int IncreasePercentage {
		get {
			// Truncates toward zero; for example, before 100 and after 150 gives 0.5, reported as
			// 50.
			return (int)(IncreaseRate() * 100);
		}
	}

	/// <summary>
	/// 増加率を求める
	/// </summary>
	private float IncreaseRate() {
		var beforeProduct = Model.MstInAppProduct.FindByProductID(beforeProductId);
		var afterProduct = Model.MstInAppProduct.FindByProductID(afterProductId);
		// The gain is measured against the before product's amount, and a zero amount yields 0
		// instead of a division by zero.
		var denominator = beforeProduct.SumAmount;
		if (denominator == 0) { return 0f; }
		return (float)(afterProduct.SumAmount - beforeProduct.SumAmount) / (float)denominator;
	}
}

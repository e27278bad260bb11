/// <summary>
/// Describes a time-limited bonus on one crystal product and works out how much it adds. The before
/// amount is the product's SumAmount from MstInAppProduct, the after amount adds
/// increaseBonusAmount, and the percentage is their ratio truncated to an int.
/// </summary>
[System.Serializable]
public class OprBonusCrystalSale {
	public string productId;

	public int increaseBonusAmount;

	public GameTime startAt;

	public GameTime endAt;

	/// <summary>
	/// アクティブかどうか
	/// </summary>
	public bool IsActive {
		get {
			// The start is inclusive and the end exclusive.
			return (startAt <= GameTime.Now && GameTime.Now < endAt);
		}
	}

	/// <summary>
	/// 開催しているか
	/// </summary>
	public static bool IsCrystalCampaign {
		get {
			foreach(var saleBonus in Game.Opr.bonusCrystalSales) {
				if (saleBonus.IsActive) { return true; }
			}
			return false; 
		}
	}

	public static OprBonusCrystalSale FindByProductId(string productId) {
		return Game.Opr.bonusCrystalSales.Find( i => i.productId == productId);
	}
	
	public int BeforeCrystalAmount {
		get {
			var beforeProduct = Model.MstInAppProduct.FindByProductID(productId);
			return beforeProduct.SumAmount;
		}
	}

	public int AfterCrystalAmount {
		get {
			return BeforeCrystalAmount + increaseBonusAmount;
		}
	}

	public int IncreasePercentage {
		get {
			// For example, a bonus of 30 on a base of 120 gives 0.25, reported as 25; a zero base
			// yields 0.
			return (int)(IncreaseRate() * 100);
		}
	}

	/// <summary>
	/// 増加率を求める
	/// </summary>
	private float IncreaseRate() {
		var beforeAmount = BeforeCrystalAmount;
		if (beforeAmount == 0) { return 0f; }
		return ((float)increaseBonusAmount / (float)beforeAmount);
	}

}

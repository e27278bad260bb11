/*
 * Resolves a trade product, given by category and id, to its master record once, in the
 * constructor. Item, costume and the three facility categories each fill one cached field. Typed
 * accessors throw when the category does not match or the lookup found nothing, and derived values
 * such as price and image path are routed through them.
 */
using System;
using ApiModel=Model.MstCityProduct.Category;

public class TradeProduct {

	/// <summary>
	/// Throws on a null productId, on access before Game.Mst exists, on the Animal category and on
	/// unknown categories. Facility, tree and decoration categories share one facility lookup.
	/// </summary>
	public TradeProduct(ApiModel category, int? productId, int? productSubId) {
		this.category = category;
		if (productId == null) throw new Exception("TradeProduct: productIdがnullです");
		this.productId = productId.Value;
		this.productSubId = productSubId;
		if (Game.Mst == null) throw new Exception("TradeProduct: Game.Mstが初期化される前にアクセスしています");
		switch (category) {
			case ApiModel.Item:
				mstItem = Model.MstItem.FindById(this.productId);
				break;
			case ApiModel.Costume:
				mstCostume = Model.MstCostume.FindByID(this.productId);
				break;
			case ApiModel.Facility:
			case ApiModel.TreeFacility:
			case ApiModel.DecorationFacility:
				mstFacility = Model.MstFacility.FindByID(this.productId);
				break;
			case ApiModel.Animal:
				throw new NotImplementedException("TradeProduct Animalカテゴリは未実装です");
			default:
				throw new Exception("存在しないカテゴリ:" + category);
		}
	}

	public Model.MstCityProduct.Category category;
	public int productId;
	public int? productSubId;

	private Model.MstItem mstItem;
	/// <summary>
	/// Throws rather than returning null, both for a wrong category and for an id that was not
	/// found.
	/// </summary>
	public Model.MstItem MstItem {
		get {
			if (!IsItem) throw new Exception("このProductは MstItem カテゴリではありません Category:" + category);
			if (mstItem == null) throw new Exception("MstItem に存在しないID:" + productId);
			return mstItem;
		}
	}
	public bool IsItem { get { return category == ApiModel.Item; } }

	private Model.MstFacility mstFacility;
	public Model.MstFacility MstFacility {
		get {
			if (!IsFacility && !IsDecoration && !IsTree) throw new Exception("このProductは MstFacility カテゴリではありません Category:" + category);
			if (mstFacility == null) throw new Exception("MstFacility に存在しないID:" + productId);
			return mstFacility;
		}
	}
	public bool IsFacility { get { return category == ApiModel.Facility; } }
	public bool IsDecoration { get { return category == ApiModel.DecorationFacility; } }
	public bool IsTree { get { return category == ApiModel.TreeFacility; } }

	private Model.MstCostume mstCostume;
	public Model.MstCostume MstCostume {
		get {
			if (!IsCostume) throw new Exception("このProductは MstCostume カテゴリではありません Category:" + category);
			if (mstCostume == null) throw new Exception("MstCostume に存在しないID:" + productId);
			return mstCostume;
		}
	}
	public bool IsCostume { get { return category == ApiModel.Costume; } }

	/// <summary>
	/// Requires productSubId, which selects a color among the costume's colors.
	/// </summary>
	public Model.MstCostumeColor MstCostumeColor {
		get {
			if (productSubId == null) throw new Exception("productSubId がnullです" + productId);
			return MstCostume.Colors.FindById(productSubId.Value);
		}
	}

	/// <summary>
	/// Reads the cached field directly, so an item id that was not found yields a null argument
	/// rather than the MstItem accessor's exception.
	/// </summary>
	public MstItemRecipe MstItemRecipe {
		get {
			if (IsItem) return MstItemRecipe.FindByMstItemId(mstItem.Id);
			return null;
		}
	}

	/// <summary>
	/// Only items, costumes and decorations have a price; facility and tree products throw.
	/// Decorations take the shop entry's Crystal(0).
	/// </summary>
	public int Crystal {
		get {
			if (IsItem) return MstItem.Crystal;
			if (IsCostume) return MstCostume.Crystal;
			if (IsDecoration) return Model.MstShop.FindByFacilityID(productId).Crystal(0);
			throw new NotSupportedException("対応されないCrystal算出");
		}
	}

	public string ImagePath {
		get {
			string result = null;

			switch (category) {
				case ApiModel.Item:
					result = MstItem.ImagePath;
					break;
				case ApiModel.Costume:
					// Without a sub id the costume thumbnail is requested with no color.
					if (productSubId == null) {
						result = MstCostume.ThumbnailPath(null);
					}
					else {
						result = MstCostume.ThumbnailPath(MstCostumeColor);
					}
					break;
				case ApiModel.Facility:
				case ApiModel.TreeFacility:
				case ApiModel.DecorationFacility:
					result = Model.MstShop.FindByFacilityID(MstFacility.Id).ImagePath;
					break;
				case ApiModel.Animal:
					throw new NotImplementedException("TradeProduct Animalカテゴリは未実装です");
				default:
					throw new Exception("存在しないカテゴリ:" + category);
			}

			return result;
		}
	}
	
	/// <summary>
	/// False when no product entry is found and for every facility category.
	/// </summary>
	public bool IsKioskDisposable {
		get {
			if (IsItem) {
				var prod = Model.MstProduct.FindByMstItem(MstItem);
				if (prod != null) {
					return prod.IsDisposable;
				}
			}
			if (IsCostume) {
				var prod = Model.MstProduct.FindByMstCostume(MstCostume);
				if (prod != null) {
					return prod.IsDisposable;
				}
			}
			return false;
		}
	}
}

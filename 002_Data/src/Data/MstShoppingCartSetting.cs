/*
 * Struct for one cart setting: id, price, extend price and span.
 */
namespace Data {
	public struct MstShoppingCartSetting {
		public int id;
		public int price;
		public int extendPrice;
		public int span;
	}
}

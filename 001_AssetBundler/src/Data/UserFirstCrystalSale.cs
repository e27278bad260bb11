namespace Data
{
	/// <summary>
	/// productId starts null, so callers must handle null as well as a value.
	/// </summary>
	public class UserFirstCrystalSale
	{
		/// <summary>
		/// 購入済み商品ID
		/// </summary>
		public string productId = null;
	}
}

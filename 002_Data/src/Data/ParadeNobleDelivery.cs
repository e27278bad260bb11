namespace Data
{
	using Model;

	/// <summary> 貴族に対するフレンドパレードの納品情報 </summary>
	public class ParadeNobleDelivery
	{
		/// <summary>貴族に対する納品 ID</summary>
		public int id;
	}
}

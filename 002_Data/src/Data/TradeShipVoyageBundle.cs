/*
 * Departure bundle pairing the voyage with the ship status at departure.
 */
namespace Data
{
	using Model;

	/// <summary>旅立ち時のバンドル</summary>
	public class TradeShipVoyageBundle
	{
		public TradeShipVoyage tradeShipVoyage;
		/// <summary>旅立ち時に使った商船ステータス情報。旅立つ前に保存し、着港で使用する</summary>
		public TradeShipStatus tradeShipStatus;
	}
}

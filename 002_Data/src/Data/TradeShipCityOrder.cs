/*
 * The accepted city order with its compensation money and end time.
 */
namespace Data
{
	using Model;

	public class TradeShipCityOrder
	{
		public int compensationMoney;
		public GameTime endAt;
		public MstCityOrder mstCityOrder;
	}
}

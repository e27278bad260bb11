/*
 * A user's whole trade ship state: avatar and product containers, current voyage, status, known
 * cities, repair, active city order and current city party.
 */
namespace Data
{
	using Model;
	using System.Collections.Generic;

	public class TradeShip
	{
		public int userId;
		public List<TradeShipAvatarContainer> avatarContainers;
		public List<TradeShipProductContainer> productContainers;
		public TradeShipVoyage tradeShipVoyage;
		public TradeShipStatus tradeShipStatus;
		public List<TradeShipCity> tradeShipCities;
		public TradeShipRepair tradeShipRepair;
		public TradeShipCityOrder tradeShipCityOrder;
		public CityParty currentCityParty;
	}
}

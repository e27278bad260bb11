/*
 * Represents a sea route between two cities. Both end cities are resolved once at construction,
 * and travel time and fuel are derived from the route distance and a ship's speed.
 */
using System;
using System.Collections.Generic;

namespace Model
{
	public class MstOceanRoute : IIdentifiedModel
	{
		Data.MstOceanRoute data;
		public MstOceanRoute (Data.MstOceanRoute data, List<MstCity> mstCities)
		{
			this.data = data;
			FromMstCity = mstCities.FetchById (data.fromMstCityId);
			ToMstCity = mstCities.FetchById (data.toMstCityId);
		}

		public int Id { get { return data.id; } }
		public int Distance { get { return data.distance; } }
		public MstCity FromMstCity { get; private set; }
		public MstCity ToMstCity { get; private set; }
		public int OceanRouteCurveId { get { return data.mstOceanRouteCurveId; } }
		// NOTE: isReverse of TradeShip
		public bool Reverse { get { return data.reverse; } }
		public int RewardTalkingPoint { get { return data.rewardTalkingPoint; } }
		public int RewardVoyagingPoint { get { return data.rewardVoyagingPoint; } }
		/// <summary>
		/// A route is usable only while both end cities are activated.
		/// </summary>
		public bool IsAvailable { get { return FromMstCity.Activation && ToMstCity.Activation; } }
		public MstCity OppositeCity (MstCity city)
		{
			// Returns FromMstCity for any city other than FromMstCity, so passing either end gives
			// the other end.
			return city != FromMstCity ? FromMstCity : ToMstCity;
		}
		public TimeSpan RequiredMinutes(TradeShipModel tradeShip)
		{
			return TimeSpan.FromMinutes(data.distance / tradeShip.SpeedPerMinute);
		}

		public int RequiredFuel(TradeShipModel tradeShip)
		{
			// Fuel equals the whole travel minutes because the cast drops the fraction, so 90.7
			// minutes costs 90 fuel.
			return (int)RequiredMinutes (tradeShip).TotalMinutes;
		}
	}
}

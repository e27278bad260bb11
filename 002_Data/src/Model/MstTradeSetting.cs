/*
 * Holds global trade settings and derives costs from them. Fuel per coal item comes from each
 * item's crystal value, and the coal items are found by keyword once at construction. Repair money
 * cost grows linearly with the durability restored, while crystal cost grows with its square root.
 */
using System.Collections.Generic;
using System.Globalization;

using UnityEngine;

namespace Model
{
	public class MstTradeSetting
	{
		Data.MstTradeSetting data;
		List<int> enhanceFriendshipProbabilities;

		public MstTradeSetting(Data.MstTradeSetting data, List<MstItem> mstItems)
		{
			this.data = data;
			// List.Find returns the first item whose Keyword matches, or null when none does; the
			// fuel properties and coal helpers below read Id and Crystal from these.
			CoalItem = mstItems.Find (i => i.Keyword == "coal");
			RefinedCoalItem = mstItems.Find (i => i.Keyword == "refined_coal");
		}

		public int RequiredRankLevel {
			get {
				return data.requiredRankLevel;
			}
		}

		public MstItem CoalItem { get; private set; }
		public MstItem RefinedCoalItem {get; private set; }

		public int FuelPerCrystal {
			get {
				return data.fuelPerCrystal;
			}
		}

		public int FuelPerCoal {
			get {
				// Example: a coal item worth 3 crystals with FuelPerCrystal 10 gives 30 fuel.
				return CoalItem.Crystal * FuelPerCrystal;
			}
		}

		public int FuelPerRefinedCoal {
			get {
				return RefinedCoalItem.Crystal * FuelPerCrystal;
			}
		}

		public int VoyageRepairPercent {
			get {
				return data.voyageRepairPercent;
			}
		}

		public int CityRepairPercent {
			get {
				// A constant rather than a data value; the city repair amount below is computed
				// from the missing durability and does not read it.
				return 100;
			}
		}

		public int EscapeConsumeFuel {
			get {
				return data.escapeConsumeFuel;
			}
		}

		public int ContainerLockCrystal {
			get {
				return data.containerLockCrystal;
			}
		}

		public int CrystalLocalPrice {
			get {
				return data.crystalLocalPrice;
			}
		}

		public int VoyageEventIntervalMinute {
			get {
				return data.voyageEventIntervalMinute;
			}
		}

		public int BaseEditMoneyRate {
			get {
				return data.baseEditMoneyRate;
			}
		}

		public int EscapePirateLimit {
			get {
				return data.escapePirateLimit;
			}
		}

		public int EnhanceProcessCrystalAmount {
			get {
				return data.enhanceProcessCrystalAmount;
			}
		}

		public int EnhanceAdvanceCrystalAmount {
			get {
				return data.enhanceAdvanceCrystalAmount;
			}
		}

		public int ReduceWaitingTimeCrystal {
			get {
				return data.reduceWaitingTimeCrystal;
			}
		}

		public int EncountHappningCrystal {
			get {
				return data.encountHappningCrystal;
			}
		}

		public List<int> EnhanceFriendshipProbabilities {
			get {
				if (enhanceFriendshipProbabilities == null) {
					// Copied into a new list on first read and cached, so later reads return the
					// same list instance.
					enhanceFriendshipProbabilities = new List<int> (data.enhanceFriendshipProbability);
				}
				return enhanceFriendshipProbabilities;
			}
		}

		public int EnhanceFriendshipProbability(int friendshipLevel)
		{
			// friendshipLevel is the index itself, so level 0 reads the first entry; an index
			// outside the list throws ArgumentOutOfRangeException.
			return EnhanceFriendshipProbabilities [friendshipLevel];
		}

		int VoyageRepairMoneyRate {
			get {
				return data.voyageRepairMoneyRate;
			}
		}

		float VoyageRepairCrystalRate {
			get {
				// Parsed with the invariant culture on every read, so the device locale does not
				// change how the string is read.
				return float.Parse(data.voyageRepairCrystalRateFloatString, CultureInfo.InvariantCulture);
			}
		}

		public int VoyageRepairMoneyCost(TradeShipModel tradeShip)
		{
			int durabilityAmount = VoyageRepairDurabilityAmount (tradeShip);
			return durabilityAmount * VoyageRepairMoneyRate;
		}

		public int VoyageRepairCrystalCost(TradeShipModel tradeShip)
		{
			int durabilityAmount = VoyageRepairDurabilityAmount (tradeShip);
			// Example: 75 durability at rate 1.5 gives sqrt(112.5), about 10.6, floored to 10
			// crystals.
			return Mathf.FloorToInt(Mathf.Sqrt (durabilityAmount * VoyageRepairCrystalRate));
		}

		int CityRepairMoneyRate {
			get {
				return data.cityRepairMoneyRate;
			}
		}

		float CityRepairCrystalRate {
			get {
				return float.Parse(data.cityRepairCrystalRateFloatString, CultureInfo.InvariantCulture);
			}
		}

		public int CityRepairMoneyCost(TradeShipModel tradeShip)
		{
			int durabilityAmount = CityRepairDurabilityAmount (tradeShip);
			return durabilityAmount * CityRepairMoneyRate;
		}

		public int CityRepairCrystalCost(TradeShipModel tradeShip)
		{
			int durabilityAmount = CityRepairDurabilityAmount (tradeShip);
			return Mathf.FloorToInt(Mathf.Sqrt (durabilityAmount * CityRepairCrystalRate));
		}

		int VoyageRepairDurabilityAmount(TradeShipModel tradeShip)
		{
			// Restores a fixed share of maximum durability, whatever the current damage. Integer
			// division truncates: 250 max at 30 percent gives 7500 / 100 = 75.
			return tradeShip.MaxDurability * VoyageRepairPercent / 100;
		}

		int CityRepairDurabilityAmount(TradeShipModel tradeShip)
		{
			// Restores exactly the missing durability: 250 max with 100 current gives 150.
			return tradeShip.MaxDurability  - tradeShip.CurrentDurability;
		}

		public bool IsCoalItem(MstItem mstItem)
		{
			// Matches by Id against the two configured coal items, and a null item gives false.
			if (mstItem == null) return false;
			if (mstItem.Id == CoalItem.Id) return true;
			if (mstItem.Id == RefinedCoalItem.Id) return true;
			return false;
		}

		public int FuelPerItem(MstItem mstItem)
		{
			// Returns 0 both for null and for any item that is not one of the two coal items.
			if (mstItem == null) return 0;
			if (mstItem.Id == CoalItem.Id) return FuelPerCoal;
			if (mstItem.Id == RefinedCoalItem.Id) return FuelPerRefinedCoal;
			return 0;
		}
	}
}

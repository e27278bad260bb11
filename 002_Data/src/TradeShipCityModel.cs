/*
 * Represents a city the trade ship knows, combining server data with cached master records. Update
 * resolves the city, the current and next friendship level rows, the friendship unlock rows, the
 * three order slots and the highest level. The FriendshipPoint setter keeps the cached level rows
 * in step when points raise the level. Several members read Game.Mst or Game.User directly, so
 * those must be loaded first.
 */
using Data;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TradeShipCityModel {
	TradeShipCity data;

	public TradeShipCityModel(TradeShipCity data) {
		Update(data);
	}

	/// <summary>
	/// -1 marks the value as not computed; the first read stores the largest RangeMax among this
	/// city's levels.
	/// </summary>
	private int maxFriendshipPoint = -1;
	private int MaxFriendshipPoint {
		get {
			if (maxFriendshipPoint == -1) {
				maxFriendshipPoint = Game.Mst.CityLevels.Where(level => level.MstCityId == mstCity.Id).Max(level => level.RangeMax);
			}
			return maxFriendshipPoint;
		}
	}

	public bool OrderDrawn { get { return data.orderDrawn; } }
	public Model.MstCityOrder SmallMstOrder { get; private set; }
	public Model.MstCityOrder MediumMstOrder { get; private set; }
	public Model.MstCityOrder LargeMstOrder { get; private set; }

	public Model.MstCity MstCity { get { return mstCity; } }
	Model.MstCity mstCity;

	public Model.MstCityLevel MstCityLevel { get { return mstCityLevel; } }
	Model.MstCityLevel mstCityLevel;

	public Model.MstCityLevel MstCityLevelNext { get { return mstCityLevelNext; } }
	Model.MstCityLevel mstCityLevelNext;

	/// <summary>
	/// False at the top level, because the lookup for level + 1 finds no row.
	/// </summary>
	public bool IsExistNextLevel { get { return !(mstCityLevelNext == null); } }

	public int CityLevelMax {
		get {
			return Game.Mst.CityLevels.Where(l => l.MstCityId == MstCity.Id).Max(l => l.Level);
		}
	}

	public int TrustPoint { get { return data.trustPoint; } }

	public bool IsAvailableEnhance {
		get {
			return MstCity.EnhanceCategory != default(MstEnhanceCategory);
		}
	}

	public int FriendshipLevel { get { return data.friendshipLevel; } }
	public int FriendshipPoint {
		get {
			return data.friendshipPoint;
		}
		// Clamps points to 0 through MaxFriendshipPoint, so 1200 becomes 1000 when the cap is
		// 1000. The level only ever rises here: a lower computed level leaves the level and its
		// cached rows unchanged.
		set {
			data.friendshipPoint = Mathf.Clamp(value, 0, MaxFriendshipPoint);
			var level = Model.MstCityLevel.LevelForPoint(FriendshipPoint, MstCity);
			if (level.Level > data.friendshipLevel) {
				data.friendshipLevel = level.Level;
				mstCityLevel = Game.Mst.CityLevels.Find(_ => _.MstCityId == mstCity.Id && _.Level == data.friendshipLevel);
				mstCityLevelNext = Game.Mst.CityLevels.Find(_ => _.MstCityId == mstCity.Id && _.Level == data.friendshipLevel + 1);
			}
		}
	}

	public int ArrivalCount { get { return data.arrivalCount; } }
	public void IncrementArrivalCount() {
		++data.arrivalCount;
	}

	/// <summary>
	/// クリスタル割引額
	/// </summary>
	public int FriendshipDiscountValue {
		get {
			// The current level's discount multiplied by the level, so a discount of 2 at level 3
			// gives 6.
			var discount = MstCityLevel.FriendshipDiscount;
			return discount * FriendshipLevel;
		}
	}

	public int GetMoneyRaisingValue(int money) {
		return MstCity.GetMoneyRaisingValue(money);
	}

	List<Model.MstCityFriendshipActivation> friendShipActivations;

	public bool IsMaxFriendshipLevel { get { return FriendshipLevel >= MaxFriendshipLevel; } }
	/// <summary>
	/// Keeps its previous value, 0 at first, when the city has no level rows.
	/// </summary>
	public int MaxFriendshipLevel { get; private set; }

	/// <summary>
	/// Order slots that are null in the data stay null; all cached master rows are rebuilt from the
	/// new data.
	/// </summary>
	public void Update(TradeShipCity data) {
		this.data = data;
		this.mstCity = Game.Mst.Cities.FetchById(data.mstCityId);
		this.mstCityLevel = Game.Mst.CityLevels.Find(_ => _.MstCityId == mstCity.Id && _.Level == data.friendshipLevel);
		this.mstCityLevelNext = Game.Mst.CityLevels.Find(_ => _.MstCityId == mstCity.Id && _.Level == data.friendshipLevel + 1);
		this.friendShipActivations = Game.Mst.CityFriendshipActivations.Where(a => a.MstCity == mstCity).ToList();

		List<Model.MstCityOrderSheet> sheets = Game.Mst.CityOrderSheets;
		List<Model.MstCity> cities = Game.Mst.Cities;
		SmallMstOrder = data.smallMstOrder == null ? null : new Model.MstCityOrder(data.smallMstOrder, sheets, cities);
		MediumMstOrder = data.mediumMstOrder == null ? null : new Model.MstCityOrder(data.mediumMstOrder, sheets, cities);
		LargeMstOrder = data.largeMstOrder == null ? null : new Model.MstCityOrder(data.largeMstOrder, sheets, cities);

		var levelExists = Game.Mst.CityLevels.Where(level => level.MstCityId == mstCity.Id).Any();
		if (levelExists) {
			MaxFriendshipLevel = Game.Mst.CityLevels.Where(level => level.MstCityId == mstCity.Id).Select(level => level.Level).Max();
		}
	}

	/// <summary>
	/// Clears only the model's order properties; the backing data is untouched, so a later Update
	/// restores them.
	/// </summary>
	public void ClearOrder() {
		SmallMstOrder = null;
		MediumMstOrder = null;
		LargeMstOrder = null;
	}

	public int RepairUnlockLevel {
		get {
			Model.MstCityFriendshipActivation activation = friendShipActivations.Find(a => a.IsCityRepair);
			// Falls back to level 5 when the city has no repair unlock row.
			return activation != null ? activation.RequiredLevel : 5;
		}
	}
	public bool IsReairUnlocked { get { return RepairUnlockLevel <= FriendshipLevel; } }
	
	/// <summary>
	/// True when some enhance product's base item matches the item of any item container on the
	/// user's trade ship.
	/// </summary>
	public bool HasAnyEnhancableProduct {
		get {
			var result = MstCity.EnhanceProducts.Where(ep =>
				Game.User.TradeShip.ProductContainers.Where(c => c.IsItem).Where(c => ep.BaseMstItem == c.MstItem).Any()).Any();
			return result;
		}
	}

	public bool IsActivated { get { return data.activated; } }
	public void Activate() {
		data.activated = true;
	}

}

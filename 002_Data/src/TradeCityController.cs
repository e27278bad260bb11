/*
 * Forwards a user's trade-ship city and city-party actions. Each promise is tied to TradeManager's
 * lifetime and holds a transparent UI lock while it is pending. ActivateNewlyCityies selects
 * cities that are not yet activated and whose master data allows activation. It starts one
 * activation request per city and joins them into a single promise.
 */
using System.Collections.Generic;
using Data;
using Model;
using UniLinq;
using UniRx;
using UniPromise;

public class TradeCityController
{
	UserModel user;

	public TradeCityController(UserModel user)
	{
		this.user = user;
	}

	public Promise<Unit> PurchaseSouvenir( int mstCitySouvenirId, int amount)
	{
		return user.TradeShipCityAction.PurchaseSouvenir(mstCitySouvenirId, amount).WithLock( UIManager.LockType.Transparent ).AddTo(TradeManager.Instance);
	}
	
	public Promise<TradeEnhanceResultModel> Enhance(int mstEnhanceProductId, int? mstEnhanceToolId, bool withCrystal, int amount)
	{
		return user.TradeShipCityAction.Enhance(mstEnhanceProductId, mstEnhanceToolId, withCrystal, amount).WithLock( UIManager.LockType.Transparent ).AddTo(TradeManager.Instance);
	}
	
	public Promise<Unit> ChargeFuelByExchange(Model.MstCityProduct cityProduct, int amount, List<TradeShipProductContainerModel> exchangeContainers, int money, int crystal)
	{
		return user.TradeShipCityAction.ChargeFuel( cityProduct, amount, exchangeContainers, money, crystal ).WithLock( UIManager.LockType.Transparent ).AddTo(TradeManager.Instance);
	}

	public Promise<CityPartyCandidatesReward> Candidates(int avatarId, int age, bool withCrystal, bool isAfterLoad = false)
	{
		return user.CityPartyAction.Candidates(avatarId, age, withCrystal, isAfterLoad).AddTo(TradeManager.Instance).WithLock( UIManager.LockType.Transparent );
	}

	public Promise<AvatarModel> Propose(string hashCode)
	{
		return user.CityPartyAction.Propose(hashCode).AddTo(TradeManager.Instance).WithLock(UIManager.LockType.Transparent);
	}
	
	public Promise<AvatarModel> ProposeWithCrystal(string hashCode)
	{
		return user.CityPartyAction.ProposeWithCrystal(hashCode).AddTo(TradeManager.Instance).WithLock(UIManager.LockType.Transparent);
	}
	
	public Promise<AvatarModel> ProposeWithRing(string hashCode, Model.MstItem item)
	{
		return user.CityPartyAction.ProposeWithRing(hashCode, item).AddTo(TradeManager.Instance).WithLock(UIManager.LockType.Transparent);
	}

	public Promise<Unit> RejectCandidates()
	{
		return user.CityPartyAction.RejectCandidates().AddTo(TradeManager.Instance).WithLock(UIManager.LockType.Transparent);
	}

	public Promise<TradeShipCityModel[]> ActivateNewlyCityies()
	{
		var cities = user.TradeShip.Cities.Where(city => !city.IsActivated).Where(city => city.MstCity.Activation).ToList();
		// With no city to activate, an already resolved promise with an empty array is returned,
		// and no UI lock is taken.
		if (cities.Count == 0)
		{
			return new UniPromise.ResolvedPromise<TradeShipCityModel[]>(new TradeShipCityModel[0]);
		}

		var promises = new List<Promise<TradeShipCityModel>>();
		cities.ForEach(city =>
		{
			// Activation goes through Game.User's actions; each promise is tied to TradeManager,
			// and the lock is taken only on the combined promise below.
			var promise = Game.User.TradeShipCityAction.Activate(city.MstCity.Id).AddTo(TradeManager.Instance);
			promises.Add(promise);
		});

		// The per-city promises are combined into one that yields the activated city models as an
		// array.
		return UniPromise.Promises.AllDone(promises).AddTo(TradeManager.Instance).WithLock(UIManager.LockType.Transparent);
	}
}

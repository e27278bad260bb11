/*
 * Wraps the trade ship voyage API calls for one user. Each action sends a request and, once it
 * succeeds, applies the response to the TradeShipModel captured at construction. The Done
 * callbacks run only on success, so a failed request leaves the model as it was. The diary and
 * battle-history calls instead map the response data into new model lists without touching the
 * ship.
 */
using System.Collections.Generic;
using UniRx;
using Data;
using Api;
using UniPromise;
using UniLinq;

public class TradeShipVoyageAction
{
	private TradeShipModel tradeShip;

	public TradeShipVoyageAction (UserModel user)
	{
		tradeShip = user.TradeShip;
	}

	public Promise<Unit> VoyageToCity ()
	{
		// Local voyage storage is deleted before the request is sent, so it is already gone even
		// if the request fails.
		tradeShip.Voyage.DeleteVoyageStorage ();
		return TradeShipVoyageApi.Create ().Done (data => {
			tradeShip.UpdateVoyageBundle (data);
		}).AsUnit ();
	}

	public Promise<List<TradeShipVoyageDiaryModel>> ReceiveDiaries ()
	{
		return TradeShipVoyageApi.Diaries ().Select (datas => {
			// Builds one model per returned record, keeping the server's order.
			return datas.Select (d => new TradeShipVoyageDiaryModel (d)).ToList ();
		});
	}

	public Promise<List<TradeShipVoyageBattleHistoryModel>> ReceiveBattleHistories (int voyageEventId)
	{
		return TradeShipVoyageApi.BattleHistories (voyageEventId).Select (datas => {
			return datas.Select (d => new TradeShipVoyageBattleHistoryModel (d)).ToList ();
		});
	}

	public Promise<Unit> EventActionDecide (int voyageEventId, VoyageEventSelection selection)
	{
		return TradeShipVoyageApi.EventActionDecide (voyageEventId, selection).Done (data => {
			tradeShip.UpdateVoyage (data);
		}).AsUnit ();
	}

	public Promise<Unit> RewardReceive ()
	{
		// The current city is captured before the request. The arrival count and friendship points
		// therefore go to the city the ship was in when collection began.
		TradeShipCityModel city = tradeShip.CurrentCity;

		return TradeShipVoyageApi.ReceiveReward ().Done (data => {
			tradeShip.Voyage.UpdateRewardReceive (data);
		}).Done (_ => {
			city.IncrementArrivalCount ();
			// Friendship and city activation apply only to cities away from home. The arrival
			// count is incremented for home as well.
			if (!city.MstCity.IsHome) {
				city.FriendshipPoint = city.FriendshipPoint + tradeShip.Voyage.Reward.FriendshipPoint;

				if (tradeShip.Voyage.Reward.IsExistsRewardActivateCities) {
					tradeShip.ActivateTradeShipCities (tradeShip.Voyage.Reward.GetRewardActivateCities ());
				}
			}
		}).AsUnit ();
	}

	public Promise<Unit> Retire ()
	{
		return TradeShipVoyageApi.Retire ().Done (data => {
			tradeShip.Voyage.Update (data);
		}).AsUnit ();
	}

	public Promise<Unit> RetireFromEvent (int voyageEventId)
	{
		return TradeShipVoyageApi.RetireFromEvent (voyageEventId).Done (data => {
			tradeShip.Voyage.Update (data);
		}).AsUnit ();
	}

	public Promise<Unit> ChargeFuel (int voyageEventId, int coalAmount, int refinedCoalAmount, int crystalAmount)
	{
		var containerIds = new List<int> ();

		var coals = tradeShip.ProductContainers.Where (p => p.IsItem).Where (p => p.MstItem == Game.Mst.TradeSetting.CoalItem).ToList ();
		var refinedCoals = tradeShip.ProductContainers.Where (p => p.IsItem).Where (p => p.MstItem == Game.Mst.TradeSetting.RefinedCoalItem).ToList ();

		// Both lists are reordered by the unlocked test before the first entries are taken below.
		coals.MoveToTop (p => !p.Locked);
		refinedCoals.MoveToTop (p => !p.Locked);

		// Takes the first coalAmount containers, one id each. For example, coalAmount 2 adds the
		// ids at positions 0 and 1.
		for (int i = 0; i < coalAmount; i++) {
			containerIds.Add (coals [i].Id);
		}
		for (int i = 0; i < refinedCoalAmount; i++) {
			containerIds.Add (refinedCoals [i].Id);
		}
		return TradeShipVoyageApi.ChargeFuel (voyageEventId, containerIds, crystalAmount).Done (data => {
			tradeShip.UpdateVoyage (data);
		}).Done (v => {
			// Removes the spent containers locally by id from a copy of the container data, then
			// replaces the ship's list with the result.
			var containers = new List<TradeShipProductContainer> (tradeShip.ProductContainers.Select (c => c.Data));

			foreach (var id in containerIds) {
				containers.RemoveAll (c => c.id == id);
			}
			tradeShip.UpdateProductContainers (containers);
		}).AsUnit ();
	}

	public Promise<Unit> Repair (int voyageEventId, bool withCrystal)
	{
		return TradeShipVoyageApi.Repair (voyageEventId, withCrystal).Done (data => {
			tradeShip.UpdateVoyage (data);
		}).AsUnit ();
	}

	public Promise<Unit> EncountNextHappening ()
	{
		return TradeShipVoyageApi.EncountNextHappening ().Done (data => {
			tradeShip.UpdateVoyage (data);
		}).AsUnit ();
	}

	public Promise<Unit> ReduceWaitingTime (int voyageEventId)
	{
		return TradeShipVoyageApi.ReduceWaitingTime (voyageEventId).Done (data => {
			tradeShip.UpdateVoyage (data);
		}).AsUnit ();
	}
}

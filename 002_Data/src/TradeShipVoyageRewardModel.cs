/*
 * Read-only view over a voyage reward record. GetRewardActivateCities builds new city models on
 * every call, so results from different calls are separate objects.
 */
using System.Collections.Generic;
using UniLinq;

public class TradeShipVoyageRewardModel
{
	public int FriendshipPoint { get { return data.friendshipPoint; } }
	public int RankPoint { get { return data.rankPoint; } }
	public int ExpPoint { get { return data.expPoint; } }
	public bool IsExistsRewardActivateCities
	{
		get { return !data.rewardActivateCities.IsEmpty(); }
	}

	Data.TradeShipVoyageReward data;

	public TradeShipVoyageRewardModel(Data.TradeShipVoyageReward data)
	{
		Update(data);
	}

	public void Update(Data.TradeShipVoyageReward data)
	{
		this.data = data;
	}

	public List<TradeShipCityModel> GetRewardActivateCities()
	{
		return data.rewardActivateCities.Select(d => new TradeShipCityModel(d)).ToList();
	}
}

/*
 * Turns ranking API responses into models. The four static loaders fetch either a ranked page or
 * the current user's own ranking, and wrap the result. Each record wraps its player as a
 * ParadeUserModel.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UniPromise;
using Data;

public class ParadeRankingModel
{
	Data.ParadeRanking data;
	public ParadeRankingModel(Data.ParadeRanking data)
	{
		this.data = data;
		// Records are wrapped once here, so Rankings is a list built at construction rather than a
		// live view of data.
		Rankings = data.rankings.Select(r => new ParadeRankingRecordModel(r)).ToList();
	}

	public int Max { get { return data.max; } }
	public int Current { get { return data.current; } }
	public List<ParadeRankingRecordModel> Rankings { get; private set; }

	public static Promise<ParadeRankingModel> PointRanking(int page)
	{
		return Api.ParadeRankingApi.PointRanking(page).Select(data => new ParadeRankingModel(data));
	}

	public static Promise<ParadeRankingModel> AverageTimeRanking(int page)
	{
		return Api.ParadeRankingApi.AverageTimeRanking(page).Select(data => new ParadeRankingModel(data));
	}

	/// <summary>
	/// Both own-ranking loaders read Game.User.Id, so the current user must already be set when
	/// they are called.
	/// </summary>
	public static Promise<ParadeRankingModel> OwnPointRanking()
	{
		return Api.ParadeRankingApi.OwnPointRanking(Game.User.Id).Select(data => new ParadeRankingModel(data));
	}

	public static Promise<ParadeRankingModel> OwnAverageTimeRanking()
	{
		return Api.ParadeRankingApi.OwnAverageTimeRanking(Game.User.Id).Select(data => new ParadeRankingModel(data));
	}
}

public class ParadeRankingRecordModel
{
	Data.ParadeRankingRecord data;
	public ParadeRankingRecordModel(Data.ParadeRankingRecord data)
	{
		this.data = data;
		// The player model is built eagerly, which also resolves the player's rank from master
		// data.
		Player = new ParadeUserModel(data.player);
	}

	public int AverageTime { get { return data.averageTime; } }
	public int RankNum { get { return data.rankNum; } }
	public int TotalPoint { get { return data.totalPoint; } }
	public int TotalCount { get { return data.totalCount; } }
	public ParadeUserModel Player { get; private set; }
}

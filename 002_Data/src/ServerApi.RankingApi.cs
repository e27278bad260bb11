/*
 * Loads rankings, outside the Api namespace. LoadRankings fetches a page of entries for a genre
 * and category, and LoadOwnRanking fetches the player's own entry from /own without a page field.
 */
using System.Collections.Generic;

using UnityEngine;
using UniPromise;

public class RankingApi : ServerApi
{
	static readonly string basePath = "/api/rankings";

	public static Promise<List<Data.Ranking>> LoadRankings(RankingModel.Genre genre, RankingModel.Category category, int page)
	{
		var param = new WWWForm();
		param.AddField("page", page);
		// Each enum is sent as its member name in lowercase, not as its numeric value.
		param.AddField("category", category.ToString().ToLower());
		param.AddField("genre", genre.ToString().ToLower());

		return ServerApi.Get<List<Data.Ranking>>(basePath, param);
	}

	public static Promise<Data.Ranking> LoadOwnRanking(RankingModel.Genre genre, RankingModel.Category category)
	{
		var param = new WWWForm();
		param.AddField("category", category.ToString().ToLower());
		param.AddField("genre", genre.ToString().ToLower());

		return ServerApi.Get<Data.Ranking>(basePath + "/own", param);
	}
}

/*
 * Holds the player's current parade ranking positions for total points and average time. Current
 * fetches them from the ranking API, and Update replaces the stored record.
 */
using UniLinq;
using UniRx;
using UniPromise;
using Data;
using Model;

public class ParadeCurrentRankingModel
{
	private Data.ParadeCurrentRanking data;

	public ParadeCurrentRankingModel(Data.ParadeCurrentRanking data)
	{
		Update(data);
	}

	public int CurrentTotalPointRanking
	{
		get { return data.currentTotalPointRanking; }
	}

	public int CurrentAverageTimeRanking
	{
		get { return data.currentAverageTimeRanking; }
	}

	public void Update(Data.ParadeCurrentRanking data)
	{
		this.data = data;
	}

	public static Promise<ParadeCurrentRankingModel> Current()
	{
		return Api.ParadeRankingApi.Current().Select(d => new ParadeCurrentRankingModel(d));
	}
}

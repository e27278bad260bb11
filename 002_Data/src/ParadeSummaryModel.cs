/*
 * Reads a player's parade totals, converting stored second counts to TimeSpan. It mutates the held
 * data in place as points and results arrive.
 */
using System;

public class ParadeSummaryModel
{
	Data.ParadeSummary data;
	public ParadeSummaryModel(Data.ParadeSummary data)
	{
		Update(data);
	}

	public int TotalPoint { get { return data.totalPoint; } }
	public TimeSpan AverageTime { get { return TimeSpan.FromSeconds(data.averageTime); } }
	public TimeSpan TotalTime { get { return TimeSpan.FromSeconds(data.totalTime); } }
	public int TotalCount { get { return data.totalCount; } }
	public int NobleFinishedCount { get { return data.nobleFinishedCount; } }

	public void Update(Data.ParadeSummary data)
	{
		this.data = data;
	}

	public void AddTotalPoint(int point)
	{
		data.totalPoint += point;
	}

	void IncrementTotalCount()
	{
		data.totalCount++;		
	}

	/// <summary>
	/// Only final results count, and none after the event has ended. A final result that arrives
	/// after the event end leaves the count unchanged.
	/// </summary>
	public void ApplyTotalCount(ParadeNobleResultModel reuslt)
	{
		if (reuslt.IsEventEnd) {
			return;
		}

		if (reuslt.IsFinal) {
			IncrementTotalCount();
		}
	}
}

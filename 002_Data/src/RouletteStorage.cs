/*
 * Tracks whether every active crystal roulette has been viewed since its last reset. A fixed early
 * time, minTime, means unchecked, and FindOrCreate and ResetCrystalRoulette write it.
 * CheckAllCrystalRoulette stamps each active roulette with now. IsAllCrystalRouletteChecked
 * compares those stamps with each sale's reset times. Restore deletes the records of active
 * roulettes so they read as unchecked.
 */
using System;
using System.Collections.Generic;
using LocalDataBase;
using SQLite4Unity3d;
using UniLinq;

public class RouletteStorage : BaseSQLiteStorage<RouletteRecord>
{
	public static void Restore()
	{
		List<int> ids = OprRoulette.ActiveCrystalRoulettes.Select((OprRoulette r) => r.id).ToList<int>();
		TableQuery<RouletteRecord> deleteRecords = RouletteRecord.Table().Where((RouletteRecord r) => ids.Contains(r.rouletteId));
		foreach (RouletteRecord rouletteRecord in deleteRecords)
		{
			rouletteRecord.Delete();
		}
	}

	private static readonly GameTime time = new GameTime(new DateTimeOffset(2014, 12, 1, 0, 0, 0, TimeSpan.Zero));

	/// <summary>
	/// Sentinel for an unchecked roulette, kept in GameTime.ToString form like every stored value,
	/// since stored values are compared as strings and parsed back with GameTime.Parse.
	/// </summary>
	private static readonly string minTime = RouletteStorage.time.ToString();

	public static void CheckAllCrystalRoulette()
	{
		Transaction.Execute(delegate
		{
			using (List<OprRoulette>.Enumerator enumerator = OprRoulette.ActiveCrystalRoulettes.GetEnumerator())
			{
			    while (enumerator.MoveNext())
				{
					OprRoulette roulette = enumerator.Current;
					RouletteRecord rouletteRecord = RouletteStorage.FindOrCreate(roulette.id);
					rouletteRecord.checkedTime = GameTime.Now.ToString();
					rouletteRecord.Save();
				}
			}
		}, null);
	}

	public static void ResetCrystalRoulette(int rouletteId)
	{
		RouletteRecord rouletteRecord = RouletteStorage.FindOrCreate(rouletteId);
		rouletteRecord.checkedTime = RouletteStorage.minTime;
		rouletteRecord.Save();
	}

	/// <summary>
	/// Returns true when there are no active roulettes.
	/// </summary>
	public static bool IsAllCrystalRouletteChecked()
	{
		using (List<OprRoulette>.Enumerator enumerator = OprRoulette.ActiveCrystalRoulettes.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				OprRoulette roulette = enumerator.Current;
				RouletteRecord rouletteRecord = RouletteStorage.FindOrCreate(roulette.id);
				if (rouletteRecord.checkedTime == null)
				{
					return false;
				}
				if (rouletteRecord.checkedTime == RouletteStorage.minTime)
				{
					return false;
				}
				// A roulette with no active sale passes once it has any real check time.
				if (!roulette.IsSaleActive)
				{
				}
				else
				{
					GameTime? lastResetedAt = roulette.Sale.lastResetedAt;
					if (lastResetedAt != null)
					{
						GameTime checkedTime = GameTime.Parse(rouletteRecord.checkedTime);
						GameTime? lastResetedAt2 = roulette.Sale.lastResetedAt;
						// A check at or before the last reset no longer counts.
						if (lastResetedAt2 != null && checkedTime <= lastResetedAt2.Value)
						{
							return false;
						}
						using (List<GameTime>.Enumerator enumerator2 = roulette.Sale.resetAts.GetEnumerator())
						{
							while (enumerator2.MoveNext())
							{
								GameTime reset = enumerator2.Current;
								// Fails when a scheduled reset came after the check and has
								// already passed: checked 10:00, reset 12:00, now 13:00 gives
								// false.
								if (checkedTime < reset && reset < GameTime.Now)
								{
									return false;
								}
							}
						}
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Only a new record gets the id and minTime; it is not saved, so lookups here leave roulettes
	/// without a record unchecked.
	/// </summary>
	public static RouletteRecord FindOrCreate(int rouletteId)
	{
		RouletteRecord rouletteRecord = RouletteRecord.FindByRouletteId(rouletteId);
		if (rouletteRecord == null)
		{
			rouletteRecord = RouletteRecord.Create();
			rouletteRecord.checkedTime = RouletteStorage.minTime;
			rouletteRecord.rouletteId = rouletteId;
		}
		return rouletteRecord;
	}
}

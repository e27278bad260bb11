/*
 * Finds a voyage record by id or creates one, and can reset the whole table.
 */
using LocalDataBase;

public class TradeVoyageStorage : SqliteRecodeBase<TradeVoyageRecord>
{
	public static TradeVoyageRecord FindOrCreate(int voyageId)
	{
		TradeVoyageRecord r = TradeVoyageRecord.FindByVoyageId(voyageId);
		if (r == null)
		{
			r = TradeVoyageRecord.Create();
		}
		// The id is also assigned to found records, where it already matches.
		r.voyageId = voyageId;
		return r;
	}

	public static void Clear()
	{
		DataService.ResetTable<TradeVoyageStorage>();
	}

}

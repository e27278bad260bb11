/*
 * Resets the noble table, alone or together with the delivery table, and fetches or builds noble
 * records by id.
 */
using LocalDataBase;
using UniLinq;

public class ParadeNobleStorage : BaseSQLiteStorage<ParadeNobleRecord>
{
	public static void Clear()
	{
		DataService.ResetTable<ParadeNobleRecord>();
	}

	/// <summary>
	/// Clears nobles first, then deliveries through ParadeDeliveryStorage.Crear.
	/// </summary>
	public static void DeleteNoble()
	{
		ParadeNobleStorage.Clear();
		ParadeDeliveryStorage.Crear();
	}

	/// <summary>
	/// Returns the stored record or a fresh unsaved one with the id set.
	/// </summary>
	public static ParadeNobleRecord FindOrCreate(int paradeNobleId)
	{
		ParadeNobleRecord paradeNobleRecord = ParadeNobleRecord.FindByParadeNobleId(paradeNobleId);
		if (paradeNobleRecord == null)
		{
			paradeNobleRecord = ParadeNobleRecord.Create();
		}
		paradeNobleRecord.paradeNobleId = paradeNobleId;
		return paradeNobleRecord;
	}
}

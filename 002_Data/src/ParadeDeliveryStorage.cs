/*
 * Resets the parade delivery table and fetches or builds delivery records keyed by delivery id.
 */
using LocalDataBase;
using UniLinq;

public class ParadeDeliveryStorage : BaseSQLiteStorage<ParadeDeliveryRecord>
{
	public static void Crear()
	{
		DataService.ResetTable<ParadeDeliveryRecord>();
	}

	/// <summary>
	/// Returns the stored record or a fresh one with the id set; nothing is saved here, so callers
	/// must call Save.
	/// </summary>
	public static ParadeDeliveryRecord FindOrCreate(int paradeDeliveryId)
	{
		ParadeDeliveryRecord paradeDeliveryRecord = ParadeDeliveryRecord.FindByParadeDeliveryId(paradeDeliveryId);
		if (paradeDeliveryRecord == null)
		{
			paradeDeliveryRecord = ParadeDeliveryRecord.Create();
		}
		paradeDeliveryRecord.paradeDeliveryId = paradeDeliveryId;
		return paradeDeliveryRecord;
	}
}

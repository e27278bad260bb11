/*
 * Records, per event id, whether the slot machine was checked; the lookup returns the first
 * matching row or null.
 */
using System.Linq;
using LocalDataBase;

public class SlotMachineRecord : SqliteRecodeBase<SlotMachineRecord>
{
	public int eventId { get; set; }

	public bool isChecked { get; set; }

	public static SlotMachineRecord FindByEventId(int eventId)
	{
		return SqliteRecodeBase<SlotMachineRecord>.Table().Where((SlotMachineRecord r) => r.eventId == eventId).FirstOrDefault<SlotMachineRecord>();
	}
}

/// <summary>
/// Keeps a checked flag for the current slot machine event in Game.Evt. Restore deletes that
/// event's record and does nothing when no event is set. CheckSlotMachine saves the flag as true.
/// IsSlotMachineChecked saves a record if one is missing and returns its flag. Neither of the last
/// two checks the event for null, so an event must be present.
/// </summary>
public class SlotMachineStorage : BaseSQLiteStorage<SlotMachineRecord>
{
	public static void Restore()
	{
		if (Game.Evt.slotMachine == null)
		{
			return;
		}
		SlotMachineRecord deleteRecord = SlotMachineRecord.FindByEventId(Game.Evt.slotMachine.id);
		if (deleteRecord != null)
		{
			deleteRecord.Delete();
		}
	}

	public static void CheckSlotMachine()
	{
		SlotMachineRecord slotMachineRecord = SlotMachineRecord.FindByEventId(Game.Evt.slotMachine.id);
		if (slotMachineRecord == null)
		{
			slotMachineRecord = SlotMachineRecord.Create();
		}
		slotMachineRecord.eventId = Game.Evt.slotMachine.id;
		slotMachineRecord.isChecked = true;
		slotMachineRecord.Save();
	}

	public static bool IsSlotMachineChecked()
	{
		SlotMachineRecord slotMachineRecord = SlotMachineRecord.FindByEventId(Game.Evt.slotMachine.id);
		if (slotMachineRecord == null)
		{
			slotMachineRecord = SlotMachineRecord.Create();
		}
		slotMachineRecord.eventId = Game.Evt.slotMachine.id;
		slotMachineRecord.Save();
		return slotMachineRecord.isChecked;
	}
}

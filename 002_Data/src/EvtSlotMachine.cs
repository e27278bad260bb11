/*
 * Slot machine event with price, charge limit, time window and prizes. The static IsActive reads
 * the current machine from Game.Evt.slotMachine and checks its window, inclusive at both ends.
 */
using System.Collections.Generic;

public class EvtSlotMachine
{
    public int id;
    public string name;
    public int price;
    public int chargeMax;
    public GameTime startAt;
    public GameTime endAt;
    public string bannerImagePath;
    public List<EvtSlotMachinePrize> Prizes;
    public bool chargeButtonVisible;

    /// <summary>
    /// False when no slot machine event is loaded.
    /// </summary>
    public static bool IsActive()
    {
        var evt = Game.Evt.slotMachine;
        return evt != null && evt.IsEnable();
    }

    public bool IsEnable()
    {
        return startAt <= GameTime.Now && GameTime.Now <= endAt;
    }

    /// <summary>
    /// Returns null when no prize has that id.
    /// </summary>
    public EvtSlotMachinePrize FindPrize(int prizeId)
    {
        return Prizes.Find(p => p.id == prizeId);
    }
}

public class EvtSlotMachinePrize
{
    public int id;
    public int mstCostumePatternId;
}

/*
 * Records whether the current lucky bag sale in Game.Evt has been checked. Restore deletes the
 * sale's row so it reads as unchecked again, and CheckLuckyBag saves a checked row.
 */
using Generic = System.Collections.Generic;

public class LuckyBagStorage : BaseSQLiteStorage<LuckyBagRecord> {
    public LuckyBagStorage() : base() {}

    public static void Restore() {
        if (Game.Evt.luckyBagSale == null) { return; }

        var target = LuckyBagRecord.FindByEventId(Game.Evt.luckyBagSale.id);
        if (target != null) {
           target.Delete();
        }
    }

    /// <summary>
    /// Requires Game.Evt.luckyBagSale to be set, as does IsLuckyBagChecked.
    /// </summary>
    public static void CheckLuckyBag() {
        var target = LuckyBagRecord.FindByEventId(Game.Evt.luckyBagSale.id);
        if (target == null) target = LuckyBagRecord.Create();
        target.eventId = Game.Evt.luckyBagSale.id;
        target.isChecked = true;
        target.Save();
    }

    public static bool IsLuckyBagChecked() {
        var target = LuckyBagRecord.FindByEventId(Game.Evt.luckyBagSale.id);
        // With no row, the answer comes from a new record that is never saved.
        if (target == null) target = LuckyBagRecord.Create();
        return target.isChecked;
    }
}

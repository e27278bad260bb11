/*
 * Stores, per lucky bag sale event id, whether the player has checked it, with a lookup by event
 * id.
 */
using System.Linq;
using Generic = System.Collections.Generic;

public class LuckyBagRecord : LocalDataBase.SqliteRecodeBase<LuckyBagRecord> {
    public LuckyBagRecord() {}

    public int eventId { get; set; }
    public bool isChecked { get; set; }


    public static LuckyBagRecord FindByEventId(int eventId) {
        return LuckyBagRecord.Table().Where(r => r.eventId == eventId).FirstOrDefault();
    }
}

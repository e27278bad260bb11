/*
 * Stores, per balloon event id, the game time at which its refresh was last shown, kept as a
 * string, with a lookup by event id.
 */
using System.Linq;
using Generic = System.Collections.Generic;

public class BalloonRecord : LocalDataBase.SqliteRecodeBase<BalloonRecord> {
    public BalloonRecord() {}

    public int eventId { get; set; }
    public string showedRefreshAt { get; set; }

    public static BalloonRecord FindByEventId(int eventId) {
        return BalloonRecord.Table().Where(r => r.eventId == eventId).FirstOrDefault();
    }
}

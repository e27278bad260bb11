/*
 * Stores one row per business request id with its end time as a string, looked up by event id.
 */
using System.Linq;
using Generic = System.Collections.Generic;

public class BusinessRecord : LocalDataBase.SqliteRecodeBase<BusinessRecord> {
    public BusinessRecord() {}

    public int eventId { get; set; }
    public string endAt { get; set; }

    public static BusinessRecord FindByEventId(int eventId) {
        return BusinessRecord.Table().Where(r => r.eventId == eventId).FirstOrDefault();
    }
}

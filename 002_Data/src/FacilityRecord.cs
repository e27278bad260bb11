/*
 * Stores one row per facility id with an activated flag, and a lookup by facility id that the
 * facility storage uses.
 */
using System.Linq;
using Generic = System.Collections.Generic;

public class FacilityRecord : LocalDataBase.SqliteRecodeBase<FacilityRecord> {
    public FacilityRecord() {}

    public int facilityId { get; set; }
    public bool activated { get; set; }

    public static FacilityRecord FindByFacilityId(int facilityId) {
        return FacilityRecord.Table().Where(r => r.facilityId == facilityId).FirstOrDefault();
    }
}

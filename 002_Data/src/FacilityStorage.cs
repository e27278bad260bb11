/*
 * Keeps facility rows in step with facility models. Restore rebuilds the rows for the given
 * facilities inside one transaction, and FindOrCreate returns a row keyed to a facility id without
 * saving it.
 */
using System.Linq;
using Generic = System.Collections.Generic;

public class FacilityStorage : BaseSQLiteStorage<FacilityRecord> {
	public FacilityStorage() : base() {}

	public static void Restore(FacilityCollection facilities) {
        LocalDataBase.Transaction.Execute(() => {
            var ids = facilities.Select(fm => fm.id.Value).ToList();
            // Rows for ids in the collection are removed first, so after the loop below each of
            // those facilities has a row only if it is activated; rows for other ids stay.
            var recordsToBeDestroyed = FacilityRecord.Table().Where(r => ids.Contains(r.facilityId));
            foreach (var record in recordsToBeDestroyed) {
            	record.Delete();
            }

            foreach (var facility in facilities) {
            	if (!facility.activated) { continue; }

		        var record = FacilityRecord.FindByFacilityId(facility.id.Value);
		        if (record == null) { record = FacilityRecord.Create(); }

		        record.facilityId = facility.id.Value;
		        record.activated = true;
		        record.Save();
            }
        });
    }

	public static FacilityRecord FindOrCreate(FacilityModel facility) {
		var target = FacilityRecord.FindByFacilityId(facility.id.Value);
		if (target == null) {
			target = FacilityRecord.Create();
		}
		// Set on both found and new rows; the caller saves.
		target.facilityId = facility.id.Value;
		return target;
	}
}

/*
 * Tracks the end time last seen for each business request, so that IsUpdated can report when a
 * request's end time has changed. Update rebuilds the table from the current requests.
 */
using Generic = System.Collections.Generic;

public class BusinessStorage : BaseSQLiteStorage<BusinessRecord> {
	public BusinessStorage() : base() {}

	public static void Record(BusinessRequestModel request) {
		// Requests without an id are skipped, since the id is the row key.
		if (request == null || !request.id.HasValue) { return; }
		var target = BusinessRecord.FindByEventId(request.id.Value);
		if (target == null) { target = BusinessRecord.Create(); }

		target.eventId = request.id.Value;
		target.endAt = request.endAt.ToString();

		target.Save();
	}

	public static bool IsUpdated(BusinessRequestModel request) {
		if (request == null || !request.id.HasValue) { return false; }
		// The first time a request is seen, it is recorded and counts as not updated.
		if (!BusinessRecord.Exist(r => r.eventId == request.id.Value)) {
			Record(request);
			return false;
		}
		var record = BusinessRecord.FindByEventId(request.id.Value);
		var endAt = GameTime.Parse(record.endAt);
		// Any difference, earlier or later, counts as updated; the stored value is not refreshed
		// here.
		return endAt.CompareTo(request.endAt.Value) != 0;
	}

	public static void Update(BusinessModel businessModel) {
		// Emptying the table first drops rows for requests that are in neither list any more.
		LocalDataBase.DataService.ResetTable<BusinessRecord>();

		foreach (var b in businessModel.businessRequests) { Record(b); }
		foreach (var b in businessModel.friendBusinessRequests) { Record(b); }
	}
}

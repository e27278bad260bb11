/*
 * Remembers when each balloon's refresh was shown and decides whether it should be shown again.
 */
using Generic = System.Collections.Generic;

public class BalloonStorage : BaseSQLiteStorage<BalloonRecord> {
	public BalloonStorage() : base() {}

	public static void Record(int balloonId) {
		var target = BalloonRecord.FindByEventId(balloonId);
		if (target == null) { target = BalloonRecord.Create(); }

		target.eventId = balloonId;
		target.showedRefreshAt = GameTime.Now.ToString();

		target.Save();
	}

	/// <summary>
	/// True when no row exists, or when the stored time is earlier than the balloon's createdAt; if
	/// it was shown at 10:00, a balloon created at 10:05 shows again.
	/// </summary>
	public static bool ShouldShowRefreshing(BalloonModel balloon) {
		if (!BalloonRecord.Exist(r => r.eventId == balloon.id.Value)) {
			return true;
		}
		var record = BalloonRecord.FindByEventId(balloon.id.Value);
		return GameTime.Parse(record.showedRefreshAt) < balloon.createdAt;
	}
}

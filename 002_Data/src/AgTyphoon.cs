/*
 * Wraps one typhoon data record, exposing its id, its time window and a route model that is built
 * once in the constructor.
 */
using Model;

public class AgTyphoon {
	Data.AgTyphoon data;
	public AgTyphoon(Data.AgTyphoon data) {
		this.data = data;
		this.MstTyphoonRoute = new Model.MstTyphoonRoute(data.mstTyphoonRoute);
	}

	public int Id { get { return data.id; } }
	public MstTyphoonRoute MstTyphoonRoute { get; private set; }
	public GameTime StartAt { get { return data.startAt; } }
	public GameTime EndAt { get { return data.endAt; } }
	public bool IsActive {
		get {
			return data.startAt <= GameTime.Now && GameTime.Now < data.endAt;
		}
	}
	public float CurrentProgress {
		get {
			var totalSeconds = (data.endAt - data.startAt).TotalSeconds;
			var elapsedSeconds = (GameTime.Now - data.startAt).TotalSeconds;
			// Progress is elapsed time over total window and is not clamped. With start 10:00, end
			// 12:00 and now 11:00, it is 3600/7200 = 0.5; before the start it is negative and
			// after the end it is above 1.
			return (float)(elapsedSeconds / totalSeconds);
		}
	}
}

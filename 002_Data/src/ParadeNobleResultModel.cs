/// <summary>
/// Read-only view of the server's result for a finished noble. It also holds the elapsed-time
/// limits that ParadeNobleModel.CurrentEmotion uses to choose Happy, Normal or Angry1.
/// </summary>
public class ParadeNobleResultModel {
	/// <summary>
	/// At or below this many seconds since the start, a completed demand shows Happy.
	/// </summary>
	public const int GoodLimitSeconds = 1800;
	/// <summary>
	/// Beyond this many seconds since the start, the noble shows Angry1 whether or not the demand
	/// is complete.
	/// </summary>
	public const int BadLimitSeconds  = 7200;

	Data.ParadeNobleResult data;

	public ParadeNobleResultModel(Data.ParadeNobleResult data) {
		this.data = data;
	}

	public int MembersCount { get { return data.membersCount; } }
	public int RankPoint { get { return data.rankPoint; } }
	public int Exp { get { return data.exp; } }
	public int Money { get { return data.money; } }
	public int TrendPoint { get { return data.trendPoint; } }
	public int CheerPoint { get { return data.cheerPoint; } }
	public int TimeBonusPoint { get { return data.timeBonusPoint; } }
	public int ElapsedTime { get { return data.elapsedTime; } }
	public Grade ParadeGrade { get { return data.grade; } }
	public int TotalTime { get { return data.totalTime; } }
	public int AverageTime { get { return data.averageTime; } }
	public ParadeNobleType NobleType { get { return data.nobleType; } }
	/// <summary>
	/// A King result or a time-up grade counts as final.
	/// </summary>
	public bool IsFinal { get { return data.nobleType == ParadeNobleType.King || data.grade == Grade.Timeup; } }
	public bool IsEventEnd { get { return data.grade == Grade.EventEnd; } }

	public enum Grade {
		Excellent,
		Good,
		Normal,
		Bad,
		Poor,
		RageQuit,
		Timeup,
		EventEnd,
	}
}

/*
 * Holds the stat gains, bonuses and rank points that a nursery stay produced for one avatar, and
 * claims them through NurseryApi.ReceiveReport.
 */
using Data;
using UniRx;

public class NurseryReportModel : BaseModel
{
	public int nurseryFacilityStudentId;
	public int avatarId;
	public int intelligence;
    public int vitality; //体力
    public int charm; //魅力
    public int expPoint;
	public int behavior;
	public int bonusIntelligence;
	public int bonusVitality;
	public int bonusCharm;
	public int bonusExpPoint;
	public int rankPointFromIntelligence;
	public int rankPointFromVitality;
	public int rankPointFromCharm;
	public int praiseCount;

	/// <summary>
	/// For example, 3 + 0 + 5 gives 8.
	/// </summary>
	public int RankPoint {
		get {
			return rankPointFromIntelligence + rankPointFromVitality + rankPointFromCharm;
		}
	}

	public UniPromise.Promise<Unit> Receive() {
		return Api.NurseryApi.ReceiveReport(this);
	}

	/// <summary>
	/// Reports compare equal by student record id alone; this overload does not override
	/// object.Equals.
	/// </summary>
	public virtual bool Equals(NurseryReportModel m) {
		return nurseryFacilityStudentId == m.nurseryFacilityStudentId;
	}
}

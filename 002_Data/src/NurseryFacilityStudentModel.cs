/*
 * Tracks one avatar placed in a nursery facility and simulates praising it on the client. Play,
 * ForceReturn and ForceReturnExistTutor call NurseryApi and copy the returned state into this
 * instance, which also starts a fresh praise tally. PraiseStudent advances praiseCount, derives a
 * mood from the avatar's personality and the time since the last praise, and rolls which status
 * the praise raises, adding it to praiseResult. Collected PraiseResult objects go back to the
 * server in bulk through SendPraiseResults.
 */
using System;
using Data;
using System.Linq;
using UniRx;

public class NurseryFacilityStudentModel : BaseModel
{
	public int? facilityId;
	public int avatarId;
	public GameTime startAt;
	public GameTime returnAt;
	public IncreasedStatuses increasedStatus;
	private bool isConnectingPraise = false;
	public PraiseResult praiseResult { get; private set; }
	public int praiseCount = 0;
	private AvatarModel avatar;
	public GameTime? praisedAt;

	public bool IsConnectingPraise {
		get {
			return isConnectingPraise;
		}
	}

	public bool IsCanPraising {
		get {
			// For any nonzero personality the pleasure and anger counts sum to 11, so the praise
			// that takes the count from 11 to 12 is the first angry one and also the last allowed.
			return praiseCount < 12;
		}
	}
	
		public void ResetPraiseCount() {
		praiseCount = 0;
	}

	public UniPromise.Promise<Unit> Play(AvatarModel avatar) {
		return Api.NurseryApi.Play(avatar)
			.Done(model => {
				// Fields are overwritten in place rather than replacing the object, and the praise
				// tally restarts.
				this.Copy(model);
			})
			.AsUnit();
	}

	public UniPromise.Promise<Unit> ForceReturn() {
		return Api.NurseryApi.ForceReturn(this)
			.Done(bundle => {
				this.Copy(bundle.nurseryFacilityStudent);
			})
			.AsUnit();
	}
	
	public UniPromise.Promise<NurseryReportModel> ForceReturnExistTutor(bool isAdult) {
		return Api.NurseryApi.ForceReturnExistTutor(this, isAdult) 
			.Done(bundle => {
				this.Copy(bundle.nurseryFacilityStudent);
			})
			.Select(bundle => bundle.nurseryReport);
	}

	public struct ForceReturnSuccess
	{
		public NurseryFacilityStudentModel nurseryFacilityStudent;
		public NurseryReportModel nurseryReport;
	}

	private void Copy(NurseryFacilityStudentModel dest) {
		if (dest.id != null) {
			this.id = dest.id;
		}
		this.facilityId = dest.facilityId;
		this.avatarId = dest.avatarId;
		this.praiseCount = dest.praiseCount;
		this.startAt = dest.startAt;
		this.returnAt = dest.returnAt;
		this.increasedStatus = dest.increasedStatus;
		this.praisedAt = dest.praisedAt;
		// Runs after avatarId is copied, so the new tally carries the returned avatar's id.
		ResetPraiseResult();
	}
	
	public void ResetPraiseResult() {
		praiseResult = new PraiseResult(avatarId);
	}

	private AvatarModel Avatar {
		get {
			// While the cached value is null, each read searches the in-game user's avatar list
			// again.
			if (avatar != null) {
				return avatar;
			}
			avatar = IngameController.Instance.User.Avatars.Find( a => a.id == avatarId);
			return avatar;
		}
	}

	public States State {
		get {
			// An expressionless student whose recover time has passed counts as pleased again,
			// matching the reset PraiseStudent applies on the next praise.
			if (isPleasure || (isExpressionless && PleasureRecovered)) {
				return States.Pleasure;
			} else if (isExpressionless) {
				return States.Expressionless;
			} else {
				return States.Angry;
			}
		}
	}

	public enum States
	{
		Pleasure,/*喜び*/
		Expressionless,/*無の境地*/
		Angry,/*怒り*/
	}

	public enum IncreasedStatuses
	{
		ExpPoint,
		Intelligence,
		Vitality,
		Charm,
		IntelligenceMax,
		VitalityMax,
		CharmMax,
		None,
	}

	public class PraiseResult
	{
		public int avatarId;
		public int intelligence;
		public int vitality;
		public int charm;
		public int expPoint;
		public int noneCount;
		
		public PraiseResult(int avatarId)
		{
			this.avatarId = avatarId;
			intelligence = 0;
			vitality = 0;
			charm = 0;
			expPoint = 0;
			noneCount = 0;
		}
	}

	/// <summary>
	/// Null until the first praise; for example, personality 35 gives praisedAt plus 570 seconds.
	/// </summary>
	public GameTime? PleasureRecoverAt {
		get {
			if (!praisedAt.HasValue) {
				return null;
			}
			return praisedAt.Value.AddSeconds(GetPleasureRecoverTime);
		}
	}

	private bool PleasureRecovered {
		get {
			var recoverAt = PleasureRecoverAt;
			return recoverAt.HasValue && recoverAt < GameTime.Now;
		}
	}

	/// <summary>
	/// Mood bands by praiseCount: up to the pleasure count is pleasure, up to pleasure plus anger
	/// is expressionless, and above that is angry. Personality 35 gives counts 3 and 8, so 0 to 3
	/// is pleasure, 4 to 11 expressionless and 12 or more angry.
	/// </summary>
	bool isPleasure {
		get { return GetPleasureCount >= praiseCount; }
	}

	bool isExpressionless {
		get { return GetPleasureCount < praiseCount && !(praiseCount > GetAngerCount + GetPleasureCount); }
	}

	bool isAngry {
		get { return GetAngerCount + GetPleasureCount < praiseCount; }
	}

	/// <summary>
	/// Personality 0 gives 0 here and in both tables below, so a single praise is already angry.
	/// </summary>
	private int GetPleasureCount {
		get {
			if(this.Avatar.ability.personality == 0){
				return 0;
			} else if(this.Avatar.ability.personality < 10){
				return 1;
			} else if(this.Avatar.ability.personality < 20){
				return 1;
			} else if(this.Avatar.ability.personality < 30){
				return 2;
			} else if(this.Avatar.ability.personality < 40){
				return 3;
			} else if(this.Avatar.ability.personality < 50){
				return 4;
			} else if(this.Avatar.ability.personality < 60){
				return 5;
			} else if(this.Avatar.ability.personality < 70){
				return 6;
			} else if(this.Avatar.ability.personality < 80){
				return 7;
			} else if(this.Avatar.ability.personality < 90){
				return 8;
			} else if(this.Avatar.ability.personality < 100){
				return 9;
			} else {
				return 10;
			}
		}
	}

	/// <summary>
	/// Mirrors the pleasure table so that the two always sum to 11 for a nonzero personality.
	/// </summary>
	private int GetAngerCount {
		get {
			if (this.Avatar.ability.personality == 0) {
				return 0;
			} else if (this.Avatar.ability.personality < 10) {
				return 10;
			} else if (this.Avatar.ability.personality < 20) {
				return 10;
			} else if (this.Avatar.ability.personality < 30) {
				return 9;
			} else if (this.Avatar.ability.personality < 40) {
				return 8;
			} else if (this.Avatar.ability.personality < 50) {
				return 7;
			} else if (this.Avatar.ability.personality < 60) {
				return 6;
			} else if (this.Avatar.ability.personality < 70) {
				return 5;
			} else if (this.Avatar.ability.personality < 80) {
				return 4;
			} else if (this.Avatar.ability.personality < 90) {
				return 3;
			} else if (this.Avatar.ability.personality < 100) {
				return 2;
			} else {
				return 1;
			}
		}
	}

	/// <summary>
	/// Seconds from the last praise until recovery, growing from 300 below 10 to 1200 at 100 or
	/// more.
	/// </summary>
	private int GetPleasureRecoverTime {
		get {
			if (this.Avatar.ability.personality == 0) {
				return 0;
			} else if (this.Avatar.ability.personality < 10) {
				return 300;
			} else if (this.Avatar.ability.personality < 20) {
				return 390;
			} else if (this.Avatar.ability.personality < 30) {
				return 480;
			} else if (this.Avatar.ability.personality < 40) {
				return 570;
			} else if (this.Avatar.ability.personality < 50) {
				return 660;
			} else if (this.Avatar.ability.personality < 60) {
				return 750;
			} else if (this.Avatar.ability.personality < 70) {
				return 840;
			} else if (this.Avatar.ability.personality < 80) {
				return 930;
			} else if (this.Avatar.ability.personality < 90) {
				return 1020;
			} else if (this.Avatar.ability.personality < 100) {
				return 1100;
			} else {
				return 1200;
			}
		}
	}

	public void PraiseStudent() {
		isConnectingPraise = false;
		if (praiseResult == null) {
			ResetPraiseResult();
		}
		// Checked before praisedAt is overwritten, so recovery is measured from the previous
		// praise; a recovered student restarts at 1 instead of climbing toward anger.
		if (isExpressionless && PleasureRecovered) {
			praiseCount = 1;
		} else {
			praiseCount++;
		}
		this.praisedAt = GameTime.Now;
		// After the return time the praise still counts but raises nothing.
		if (returnAt < GameTime.Now) {
			increasedStatus = IncreasedStatuses.None;
			praiseResult.noneCount++;
			return;
		}
		// The integer Range excludes its upper bound, so result is 0 to 99: 0, 1 and 2 each target
		// one stat (1% each), and the other 97 values give experience.
		var result = UnityEngine.Random.Range(0, 100);
		// praisedAt was just set to now, so for any positive recover time PleasureRecovered is
		// false here, and every praise past the pleasure count yields None.
		if ((isExpressionless && !PleasureRecovered) || isAngry) {
			increasedStatus = IncreasedStatuses.None;
		} else if (result == 0) {
			// A stat below 69 rises, exactly 69 reports the Max variant, and above 69 the praise
			// falls back to experience.
			if (Avatar.ability.intelligence < 69) {
				increasedStatus = IncreasedStatuses.Intelligence;
			} else if (Avatar.ability.intelligence == 69) {
				increasedStatus = IncreasedStatuses.IntelligenceMax;
			} else {
				increasedStatus = IncreasedStatuses.ExpPoint;
			}
		} else if (result == 1) {
			if (Avatar.ability.vitality < 69) {
				increasedStatus = IncreasedStatuses.Vitality;
			} else if (Avatar.ability.vitality == 69) {
				increasedStatus = IncreasedStatuses.VitalityMax;
			} else {
				increasedStatus = IncreasedStatuses.ExpPoint;
			}
		} else if (result == 2) {
			if (Avatar.ability.charm < 69) {
				increasedStatus = IncreasedStatuses.Charm;
			} else if (Avatar.ability.charm == 69) {
				increasedStatus = IncreasedStatuses.CharmMax;
			} else {
				increasedStatus = IncreasedStatuses.ExpPoint;
			}
		} else {
			increasedStatus = IncreasedStatuses.ExpPoint;
		}

		// Max variants are tallied with their stat, so the result keeps counts only, not whether
		// the cap was hit.
		switch (increasedStatus) {
			case IncreasedStatuses.None:
				praiseResult.noneCount++;
				break;
			case IncreasedStatuses.ExpPoint:
				praiseResult.expPoint++;
				break;
			case IncreasedStatuses.Intelligence:
			case IncreasedStatuses.IntelligenceMax:
				praiseResult.intelligence++;
				break;
			case IncreasedStatuses.Vitality:
			case IncreasedStatuses.VitalityMax:
				praiseResult.vitality++;
				break;
			case IncreasedStatuses.Charm:
			case IncreasedStatuses.CharmMax:
				praiseResult.charm++;
				break;
		}

	}

	public static UniPromise.Promise<Unit> SendPraiseResults(int targetUserId, PraiseResult[] results) {
		return Api.NurseryApi.SendPraiseResults(targetUserId, results);
	}
}

/*
 * Models the noble currently being served in a parade: its demand, anger state, friend deliveries
 * and local cheer progress. Update rebuilds the derived parts from server data, and the API
 * wrappers either call Update or patch fields locally. Cheer points live in local storage until
 * Finish sends them and deletes the local noble record. CurrentEmotion combines the noble type,
 * the penalty flag, anger and elapsed time into one display state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniLinq;
using UniRx;
using UniPromise;

public class ParadeNobleModel {
	Data.ParadeNoble data;
	/// <summary>
	/// Set only when Finish succeeds. It makes CurrentEmotion report maximum anger.
	/// </summary>
	bool penalty;
	List<ParadeNobleDeliveryModel> friendDeliveries = new List<ParadeNobleDeliveryModel>();

	public ParadeNobleModel(Data.ParadeNoble data) {
		Update(data);
	}

	public int Id { get { return data.id; } }
	public ParadeNobleType NobleType { get { return data.nobleType; } }
	public bool IsAngryCountMax { get { return data.isAngryCountMax; } }
	public GameTime? AngryStartedAt { get { return data.angryStartedAt; } }
	public GameTime? AngryUntil { get { return data.angryUntil; } }
	public bool IsAngry { get { return data.angryUntil != null && data.angryUntil.Value > GameTime.Now; } }
	public AngryReason Reason { get { return data.angryReason; } }

	public ParadeNobleDemandModel Demand { get; private set; }
	public EvtParadeReception EvtParadeReception { get; private set; }

	public int UnreadFriendDeliveryCount {
		get { return friendDeliveries.Where(d => !d.IsRead).Count(); }
	}

	/// <summary>
	/// The Demand instance is reused when both the old and the new data have one. The friend
	/// delivery list is rebuilt every time, and the reception is resolved against the current
	/// event.
	/// </summary>
	public void Update(Data.ParadeNoble data) {
		this.data = data;

		if (data.demand != null) {
			if (Demand == null) {
				Demand = new ParadeNobleDemandModel(data.demand);
			}
			else {
				Demand.Update(data.demand);
			}
		}
		else {
			Demand = null;
		}

		this.friendDeliveries.Clear();
		this.friendDeliveries.AddRange(data.friendDeliveries.Select(d => new ParadeNobleDeliveryModel(d)).ToList());

		this.EvtParadeReception = EvtParade.Current.FindReceptionById(data.evtParadeReceptionId);
	}

	public Promise<ParadeNobleModel> Reload() {
		return Api.ParadeNobleApi.Show().Done(d => Update(d)).Select(_ => this);
	}

	public bool IsCheerStarted { get { return ParadeNobleRecord.FindByParadeNobleId(data.id) != null; } }

	/// <summary>
	/// Calls FindOrCreate and discards the result, which is all it does.
	/// </summary>
	public void StartCheer() {
		ParadeNobleStorage.FindOrCreate(data.id);
	}

	public void Cheer(int cheerPoint) {
		var record = ParadeNobleStorage.FindOrCreate(data.id);
		record.IncreaseCheerPoint(cheerPoint);
		record.Save();
	}

	/// <summary>
	/// A penalty sends zero cheer points, whatever is stored. After success, the penalty flag is
	/// recorded and the stored noble data is deleted.
	/// </summary>
	public Promise<ParadeNobleResultModel> Finish(bool penalty) {
		var record = ParadeNobleStorage.FindOrCreate(data.id);

		int cheerPoint = penalty ? 0 : record.CheerPoint; // 0 if Forced exit
		return Api.ParadeNobleApi.Finish(cheerPoint, penalty).Select(d => new ParadeNobleResultModel(d)).Done(_ => this.penalty = penalty).Done(_ => ParadeNobleStorage.DeleteNoble());
	}

	/// <summary>
	/// Both the rank level and the user level must reach the thresholds configured for this noble
	/// type.
	/// </summary>
	static public bool IsChangeDemandLevel(UserModel user, ParadeNobleType nobleType) {
		var demandChangeableLevel = EvtParade.Current.setting.demandChangeableLevels.Find(l => l.nobleType == nobleType);

		return user.Rank.Level >= demandChangeableLevel.changeableRank &&
			   user.Level >= demandChangeableLevel.changeableLevel;
	}

	public Promise<ParadeNobleModel> ChangeDemand() {
		return Api.ParadeNobleApi.ChangeDemand().Done(d => Update(d)).Select(_ => this);
	}

	public Promise<ParadeNobleModel> ReduceDemand() {
		return Api.ParadeNobleApi.ReduceDemand().Done(d => Update(d)).Select(_ => this);
	}

	public Promise<ParadeNobleModel> Appease(ParadeMemberModel member) {
		return Api.ParadeNobleApi.Appease(member).Done(d => Update(d)).Select(_ => this);
	}

	void RecoverAngry() {
		this.data.angryStartedAt = null;
		this.data.angryUntil = null;
	}

	/// <summary>
	/// After success, the angry timestamps are cleared locally, so IsAngry becomes false without a
	/// reload.
	/// </summary>
	public Promise<ParadeNobleModel> ReduceAngryTime() {
		return Api.ParadeNobleApi.ReduceAngryTime().Done(_ => RecoverAngry()).Select(_ => this);
	}

	/// <summary>
	/// The level is derived from the time left until angryUntil, not from the time since anger
	/// started.
	/// </summary>
	public int CurrentAngryLevel {
		get {
			if (!IsAngry) {
				return 0;
			}

			var span = (TimeSpan)(this.data.angryUntil - GameTime.Now);
			return AngryLevel(span);
		}
	}

	/// <summary>
	/// The checks run in this order: knights are always Normal, then a penalty, then the anger
	/// level, then the time since the noble started. For example, a completed demand at 2000 s is
	/// past the 1800 s good limit but within 7200 s, so it gives Normal. An incomplete demand stays
	/// Normal up to 7200 s and is Angry1 after that.
	/// </summary>
	public Emotion CurrentEmotion {
		get {
			if (this.data.nobleType == ParadeNobleType.Knight) {
				return Emotion.Normal;
			}

			if (penalty) {
				return Emotion.Angry3;
			}

			if (IsAngry) {
				switch (CurrentAngryLevel) {
				case 1:   return Emotion.Angry1;
				case 2:   return Emotion.Angry1;
				case 3:   return Emotion.Angry2;
				case 4:   return Emotion.Angry2;
				case 5:   return Emotion.Angry3;
				case 6:   return Emotion.Angry3;
				default:  return Emotion.Angry3;
				}
			}

			var span = (TimeSpan)(GameTime.Now - this.data.startedAt);
			int elapsedTime = (int)span.TotalSeconds;

			if (Demand != null && Demand.IsCompleted) {
				if (elapsedTime <= ParadeNobleResultModel.GoodLimitSeconds) {
					return Emotion.Happy;
				}
				else if (elapsedTime <= ParadeNobleResultModel.BadLimitSeconds) {
					return Emotion.Normal;
				}
				else {
					return Emotion.Angry1;
				}
			}
			else {
				if (elapsedTime <= ParadeNobleResultModel.BadLimitSeconds) {
					return Emotion.Normal;
				}
				else {
					return Emotion.Angry1;
				}
			}
		}
	}

	/// <summary>
	/// The span is compared against thresholds at indices 1 to 6, and the first threshold it does
	/// not exceed gives the level. Index 0 is never read. For example, with thresholds 60 and 120
	/// at indices 1 and 2, a span of 90 s gives level 2. Zero or negative spans give 0, and
	/// anything past index 6 stays at 6.
	/// </summary>
	static public int AngryLevel(TimeSpan span) {
		double elapsedSeconds = span.TotalSeconds;
		var angryUntilByLevel = EvtParade.Current.setting.angryUntilByLevel;

		if (elapsedSeconds <= 0) {
			return 0;
		}
		else if (elapsedSeconds <= angryUntilByLevel[1]) {
			return 1;
		}
		else if (elapsedSeconds <= angryUntilByLevel[2]) {
			return 2;
		}
		else if (elapsedSeconds <= angryUntilByLevel[3]) {
			return 3;
		}
		else if (elapsedSeconds <= angryUntilByLevel[4]) {
			return 4;
		}
		else if (elapsedSeconds <= angryUntilByLevel[5]) {
			return 5;
		}
		else if (elapsedSeconds <= angryUntilByLevel[6]) {
			return 6;
		}
		else {
			return 6;
		}
	}

	public AvatarModel ToAvatarModel() {
		return ToAvatarModel(this.data.nobleType);
	}

	/// <summary>
	/// Noble types without a case here give null.
	/// </summary>
	static public AvatarModel ToAvatarModel(ParadeNobleType nobleType) {
		switch (nobleType) {
		case ParadeNobleType.Knight: return DummyAvatarModelFactory.Knight();
		case ParadeNobleType.Minister: return DummyAvatarModelFactory.Minister();
		case ParadeNobleType.Princess: return DummyAvatarModelFactory.Princess();
		case ParadeNobleType.Prince: return DummyAvatarModelFactory.Prince();
		case ParadeNobleType.Prince2: return DummyAvatarModelFactory.Prince2();
		case ParadeNobleType.Queen: return DummyAvatarModelFactory.Queen();
		case ParadeNobleType.King: return DummyAvatarModelFactory.King();
		default: return null;
		}
	}

	public enum AngryReason {
		Change,
		Reduce,
	}

	public enum Emotion {
		Happy,
		Normal,
		Angry1,
		Angry2,
		Angry3,
	}
}

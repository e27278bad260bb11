/*
 * Client-side state of the player's own parade, built from server data and refreshed in place by
 * every API call it wraps. Each server round trip ends in Update or UpdateMembers, which swap in
 * the new data, keep or rebuild the current noble, and refill the members list. Most timing and
 * status properties are computed on each read from the stored data, the current event's end time
 * and GameTime.Now. ForceFinish and ReleaseAllMembers change only local state.
 */
using System.Collections.Generic;
using UnityEngine;
using UniLinq;
using UniRx;
using UniPromise;

public class ParadeModel {
	Data.Parade data;
	List<ParadeMemberModel> members = new List<ParadeMemberModel>();

	public ParadeModel(Data.Parade data) {
		Update(data);
	}

	public ParadeNobleModel CurrentNoble { get; private set; }
	public int MaxMandatoryAvatarCount { get { return data.maxMandatoryAvatarCount; } }
	public int MaxOptionalAvatarCount { get { return data.maxOptionalAvatarCount; } }
	public List<ParadeMemberModel> Members { get { return this.members; } }
	public GameTime? StartedAt { get { return data.startedAt; } }
	/// <summary>
	/// The parade end is capped at the current event's end. For example, if the parade would end
	/// after the event, the event end is returned instead.
	/// </summary>
	public GameTime? EndAt {
		get {
			if (data.endAt == null) {
				return null;
			}

			if (data.endAt > EvtParade.Current.endAt) {
				return EvtParade.Current.endAt;
			}
			else {
				return data.endAt;
			}
		}
	}
	public GameTime? ReEnableAt { get { return data.reEnableAt; } }
	public bool IsFinished { get { return data.finished; } }
	public bool IsPenalty { get { return data.penalty; } }
	public bool IsPrince2 { get { return data.isPrince2; } }

	public void Update(Data.Parade data) {
		this.data = data;
		UpdateCurrentNoble(data.currentNoble);
		UpdateMembers(data.members);
	}

	/// <summary>
	/// The existing noble model is kept and updated when the id matches, so holders of CurrentNoble
	/// keep a live object. A new id replaces it, and null data clears it.
	/// </summary>
	void UpdateCurrentNoble(Data.ParadeNoble nobleData) {
		if (nobleData == null) {
			this.CurrentNoble = null;
			return;
		}

		if (this.CurrentNoble == null || this.CurrentNoble.Id != nobleData.id) {
			this.CurrentNoble = new ParadeNobleModel(nobleData);
		}
		else {
			this.CurrentNoble.Update(nobleData);
		}
	}

	/// <summary>
	/// The new models are built before the list is cleared, and the same list instance is refilled.
	/// References taken earlier from Members therefore see the new contents.
	/// </summary>
	void UpdateMembers(List<Data.ParadeMember> membersData) {
		var ms = membersData.Select(d => new ParadeMemberModel(d)).ToList();
		this.members.Clear();
		this.members.AddRange(ms);
	}

	public int MandatoryAvatarCount { get { return this.members.FindAll(p => p.IsMandatory).Count; } }
	public int OptionalAvatarCount { get { return this.members.FindAll(p => !p.IsMandatory).Count; } }

	public static Promise<ParadeModel> Create() {
		return Api.ParadeApi.Create().Select(d => new ParadeModel(d));
	}

	public Promise<ParadeModel> Reload() {
		return Api.ParadeApi.Show().Done(d => Update(d)).Select(_ => this);
	}

	/// <summary>
	/// Added members are sent by avatar id and removed members by member id. On success the
	/// server's member list replaces the local one, and lastChangedAt is stamped with the local
	/// time.
	/// </summary>
	public Promise<List<ParadeMemberModel>> AssignMembers(List<ParadeMemberModel> addMembers, List<ParadeMemberModel> removeMembers, bool isMandatory) {
		var assignIds = addMembers.Select(a => a.AvatarId.Value).ToList();
		var releaseIds = removeMembers.Select(p => p.Id.Value).ToList();
		return Api.ParadeApi.AssignMembers(assignIds, releaseIds, isMandatory).Done(d => UpdateMembers(d)).Done(_ => data.lastChangedAt = GameTime.Now).Select(_ => Members);
	}

	/// <summary>
	/// Resolves to the member whose avatar id matches the server's assignedAvatarId. If none
	/// matches, List.Find gives null.
	/// </summary>
	public Promise<ParadeMemberModel> AssignOb(bool isMandatory) {
		return Api.ParadeApi.AssignOb(isMandatory).Done(d => UpdateMembers(d.members)).Done(d => data.lastChangedAt = GameTime.Now).Select(d => Members.Find(m => m.AvatarId == d.assignedAvatarId));
	}

	public Promise<ParadeModel> Start() {
		return Api.ParadeApi.Start().Done(d => Update(d)).Select(_ => this);
	}

	public Promise<ParadeModel> ReduceReEnableTime(int seconds) {
		return Api.ParadeApi.ReduceReEnableTime(seconds).Done(d => Update(d)).Select(_ => this);
	}

	public Promise<ParadeModel> ReduceReEnableTimeWithCrystal(int seconds) {
		return Api.ParadeApi.ReduceReEnableTimeWithCrystal(seconds).Done(d => Update(d)).Select(_ => this);
	}

	/// <summary>
	/// Returns false once finished. Otherwise it reads the current noble's type.
	/// </summary>
	public bool IsKnight {
		get {
			if (IsFinished) {
				return false;
			}

			return CurrentNoble.NobleType == ParadeNobleType.Knight;
		}
	}

	/// <summary>
	/// For example, with a maximum of 3 mandatory avatars, starting is allowed only when exactly 3
	/// members are mandatory and startedAt is still unset.
	/// </summary>
	public bool CanStart { get { return !IsStarted && MaxMandatoryAvatarCount == MandatoryAvatarCount; } }
	public bool IsStarted { get { return data.startedAt != null; } }
	public bool IsEnded { get { return EndAt != null && GameTime.Now >= EndAt.Value; } }
	/// <summary>
	/// The re-enable time must be strictly in the past, and the parade must be finished.
	/// </summary>
	public bool CanCreateNextParade { get { return IsFinished && data.reEnableAt != null && data.reEnableAt.Value < GameTime.Now; } }
	/// <summary>
	/// Returns 0 outside a running parade. Otherwise it truncates the remaining time toward zero,
	/// so 90.7 s gives 90.
	/// </summary>
	public int SecondsUntilEnd {
		get {
			if (!IsStarted || IsEnded || IsFinished) {
				return 0;
			}

			return (int)(EndAt.Value - GameTime.Now).TotalSeconds;
		}
	}
	/// <summary>
	/// Returns 0 once a new parade can be created, so the countdown never goes negative through
	/// that path.
	/// </summary>
	public int SecondsUntilReEnable {
		get {
			if (data.reEnableAt == null || !IsFinished || CanCreateNextParade) {
				return 0;
			}

			return (int)(data.reEnableAt.Value - GameTime.Now).TotalSeconds;
		}
	}

	/// <summary>
	/// Knights count as cheering at once. Other nobles count only after their local cheer record
	/// exists.
	/// </summary>
	public bool IsNobleCheerStarted {
		get { return IsStarted && !IsFinished && (IsKnight || CurrentNoble.IsCheerStarted); }
	}

	public void ReleaseAllMembers() {
		this.members.Clear();
	}

	/// <summary>
	/// Marks the parade finished locally only. No server call is made here.
	/// </summary>
	public void ForceFinish() {
		ReleaseAllMembers();
		this.data.finished = true;
	}
}

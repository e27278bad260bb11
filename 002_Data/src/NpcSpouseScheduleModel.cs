/*
 * Tracks one scheduled NPC spouse appearance through three stages: waiting to be shown, shown
 * until a deadline, and expired. The deadline and the candidates flag are updated locally before
 * their API calls. IsCompleted lives only on this instance.
 */
using System.Linq;
using System;
using System.Collections.Generic;

using static Game;

public class NpcSpouseScheduleModel
{
	Data.NpcSpouseSchedule data;
	public NpcSpouseScheduleModel(Data.NpcSpouseSchedule data)
	{
		this.data = data;
	}

	public int Id
	{
		get {
			return data.id;
		}
	}

	public int AvatarId
	{
		get {
			return data.avatarId;
		}
	}

	public GameTime VisibleAt
	{
		get {
			return data.visibleAt;
		}
	}

	public GameTime? VisibleUntil
	{
		get {
			return data.visibleUntil;
		}
	}

	public bool CanBeVisible {
		get {
			// At most one of CanBeVisible, IsVisible and IsExpired is true. All three are false
			// while visibleUntil is null and visibleAt is still ahead.
			return data.visibleUntil == null && data.visibleAt <= GameTime.Now;
		}
	}

	public bool IsVisible
	{
		get {
			// At the exact deadline, IsVisible is true and IsExpired is false.
			return data.visibleUntil != null && GameTime.Now <= data.visibleUntil;
		}
	}

	public bool IsExpired
	{
		get {
			return data.visibleUntil != null && data.visibleUntil < GameTime.Now;
		}
	}

	public bool HasCandidates
	{
		get {
			return data.candidatesCreated;
		}
	}

	public bool IsCompleted
	{
		get;
		private set;
	}

	public static UniPromise.Promise<List<NpcSpouseScheduleModel>> CurrentSelections()
	{
		return Api.NpcSpouseScheduleApi.Index();
	}

	public UniPromise.Promise<NpcSpouseScheduleModel> VisibleAndGetNext()
	{
		// Example: a visibleSpan of 600 puts the deadline ten minutes from now, which moves the
		// model from CanBeVisible to IsVisible before the request is sent.
		data.visibleUntil = GameTime.Now + TimeSpan.FromSeconds (Config.NpcSpouseSchedule.visibleSpan);
		return Api.NpcSpouseScheduleApi.VisibleAndGetNext (this);
	}

	public UniPromise.Promise<List<NpcAvatarModel>> Candidates()
	{
		data.candidatesCreated = true;
		return Api.NpcSpouseScheduleApi.Candidates (this)
			.Conflict<List<NpcAvatarModel>> (_ =>
			{
				// Marks the schedule done when the candidates request reports a conflict.
				IsCompleted = true;
			});
	}

	public UniPromise.Promise<AvatarModel> Propose(NpcAvatarModel npcAvatar)
	{
		// Set before the request is sent, so it stays true even if the request fails.
		IsCompleted = true;
		return Api.NpcSpouseScheduleApi.Propose (this, npcAvatar);
	}

	public UniPromise.Promise<AvatarModel> ProposeWithCrystal(NpcAvatarModel npcAvatar)
	{
		IsCompleted = true;
		return Api.NpcSpouseScheduleApi.ProposeWithCrystal (this, npcAvatar);
	}

	public UniPromise.Promise<AvatarModel> ProposeWithRing(NpcAvatarModel npcAvatar)
	{
		IsCompleted = true;
		return Api.NpcSpouseScheduleApi.ProposeWithRing (this, npcAvatar);
	}

	public UniPromise.Promise<UniRx.Unit> IgnoreCandidates()
	{
		IsCompleted = true;
		return Api.NpcSpouseScheduleApi.Ingore (this);
	}
}

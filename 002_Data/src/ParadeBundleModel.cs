/*
 * Holds the player's parade state, built from one bundle response and stamped with the time it was
 * loaded. That state is the parade, its summary, avatar manneri values, participations and
 * received rewards. Show and NeighborShow return an empty bundle without calling the API when no
 * visible event is given. Reload and DiffUpdate patch existing child models in place, and
 * DiffUpdate sends the stored timestamp so only changes since then come back. The remaining
 * methods keep the local lists in step after reward, participation and manneri actions succeed.
 */
using System.Collections.Generic;
using Data;
using UniLinq;
using UniRx;
using UniPromise;
using Model;

public class ParadeBundleModel
{
	/// <summary>
	/// Timestamp passed to the diff endpoint; set on construction, in Update and at each DiffUpdate
	/// call.
	/// </summary>
	private GameTime lastUpdatedAt;
	
	public ParadeBundleModel(ParadeBundle data)
	{
		Parade = data.parade == null ? null : new ParadeModel(data.parade);
		Summary = data.summary == null ? null : new ParadeSummaryModel(data.summary);
		Manneries = data.manneries.Select(d => new AvatarParadeManneriModel(d)).ToList();
		Participations = data.participations.Select(d => new ParadeParticipationModel(d)).ToList();
		ReceivedRewards = data.receivedRewards.Select(d => new ParadeReceivedRewardModel(d)).ToList();

		lastUpdatedAt = GameTime.Now;
	}

	public ParadeModel Parade { get; private set; }

	public ParadeSummaryModel Summary { get; private set; }

	public List<AvatarParadeManneriModel> Manneries { get; private set; }

	public List<ParadeParticipationModel> Participations { get; private set; }

	public List<ParadeReceivedRewardModel> ReceivedRewards { get; private set; }

	public GameTime LastUpdatedAt { get { return lastUpdatedAt; } }

	/// <summary>
	/// Only entries already present, matched by id or avatar id, are patched. New participations or
	/// manneri values in the response are not added, and received rewards are left as they are.
	/// </summary>
	void Update(ParadeBundle data)
	{
		if (Parade != null)
			Parade.Update(data.parade);

		Summary.Update(data.summary);

		foreach (var participation in data.participations) {
			var pt = Participations.Find(p => p.Id == participation.id);
			if (pt != null)
				pt.Update(participation);
		}

		foreach (var manneri in data.manneries) {
			var am = Manneries.Find(m => m.AvatarId == manneri.avatarId);
			if (am != null)
				am.Update(manneri);
		}

		lastUpdatedAt = GameTime.Now;
	}

	/// <summary>
	/// Builds a new bundle on each access with no parade and empty lists, so IsFirstParadeCreated
	/// is false and the lists can be changed without affecting other bundles.
	/// </summary>
	public static ParadeBundleModel EmptyBundle
	{
		get {
			var bundle = new ParadeBundle ();
			bundle.parade = null;
			bundle.summary = new ParadeSummary ();
			bundle.participations = new List<ParadeParticipation> ();
			bundle.manneries = new List<AvatarParadeManneri> ();
			bundle.receivedRewards = new List<ParadeReceivedReward> ();
			return new ParadeBundleModel (bundle);
		}
	}

	public static Promise<ParadeBundleModel> Show (EvtParade current)
	{
		if (current == null || !current.IsVisible) {
			return new ResolvedPromise<ParadeBundleModel>(EmptyBundle);
		}
		
		return Api.ParadeApi.Bundle ().Select (d => new ParadeBundleModel (d));
	}

	public static Promise<ParadeBundleModel> NeighborShow (EvtParade current, int userId)
	{
		if (current == null || !current.IsVisible) {
			return new ResolvedPromise<ParadeBundleModel>(EmptyBundle);
		}
		
		return Api.ParadeApi.NeighborBundle (userId).Select (d => new ParadeBundleModel (d));
	}

	public Promise<ParadeBundleModel> Reload ()
	{
		return Api.ParadeApi.Bundle ()
			.Done (d => Update (d))
			.Select (_ => this);
	}

	/// <summary>
	/// Resolves true when the diff held a parade or at least one participation, false when it held
	/// neither.
	/// </summary>
	public Promise<bool> DiffUpdate ()
	{
		var promise = Api.ParadeApi.Diff (lastUpdatedAt).Done (diff => {
			// パレードの差分を反映
			if (diff.parade != null && Parade != null) {
				Parade.Update (diff.parade);
			}

			// 参加の差分を反映
			foreach (var pt in diff.participations) {
				var current = Participations.Find (p => p.Id == pt.id);
				if (current != null)
					current.Update (pt);
			}
		}).Select (diff => diff.parade != null || diff.participations.Count > 0); // 差分がなければ falseを返却

		// The timestamp advances as soon as the request is issued, before the diff arrives.
		lastUpdatedAt = GameTime.Now;
		return promise;
	}

	public Promise<ParadeModel> CreateParade ()
	{
		return ParadeModel.Create ().Done (p => Parade = p);
	}

	public bool IsFirstParadeCreated {
		get { return Parade != null; }
	}

	/// <summary>
	/// Upserts by Id: an unknown id is appended, while a known id updates the stored instance from
	/// the passed model.
	/// </summary>
	public void UpdateParticipation (ParadeParticipationModel participation)
	{
		var find = Participations.Find(p => p.Id == participation.Id);
		if (find == null) {
			Participations.Add (participation);
		} else {
			find.Update (participation);
		}
	}

	public void RemoveParticipation (ParadeParticipationModel participation)
	{
		Participations.Remove (participation);
	}

	public AvatarParadeManneriModel FindOrCreateManneri (int avatarId)
	{
		var manneri = Manneries.Find (m => m.AvatarId == avatarId);
		if (manneri == null) {
			var data = new AvatarParadeManneri { avatarId = avatarId };
			manneri = new AvatarParadeManneriModel (data);
			Manneries.Add (manneri);
		}
		return manneri;
	}

	public Promise<UniRx.Unit> ReduceManneri (ParadeMemberModel member)
	{
		// The member needs an avatar id, so a butler cannot be passed. A new member (no Id)
		// reduces through the avatar's manneri model directly. An existing member reduces through
		// the member API, then lowers the local avatar manneri unless the member IsForeign or
		// IsOb.
		var manneri = FindOrCreateManneri (member.AvatarId.Value);
		if (member.IsNew) {
			return manneri.Reduce();
		} else {
			return member.ReduceManneri().Done(_ => {
				if (!member.IsForeign && !member.IsOb)
					manneri.Decrease();
			});
		}
	}

	public Promise<UniRx.Unit> ReduceManneriWithCrystal (ParadeMemberModel member)
	{
		var manneri = FindOrCreateManneri (member.AvatarId.Value);
		if (member.IsNew) {
			return manneri.ReduceWithCrystal();
		} else {
			return member.ReduceManneriWithCrystal().Done(_ => {
				if (!member.IsForeign && !member.IsOb)
					manneri.Decrease();
			});
		}
	}

	public bool IsRewardReceived (EvtParadeReward reward)
	{
		return ReceivedRewards.Exists (m => m.ReceivedRewardId == reward.id);
	}

	/// <summary>
	/// The reward is added locally only after the receive call succeeds; IsRewardReceived then
	/// reports it.
	/// </summary>
	public Promise<ParadeReceivedRewardModel> ReceivedReward (EvtParadeReward reward)
	{
		return ParadeReceivedRewardModel.Receive (reward)
			.Done (receivedModel => ReceivedRewards.Add (receivedModel));
	}

	public bool IsExistRecievableReward
	{
		get {
			// Reads the global EvtParade.Current and returns true if any reward the summary
			// qualifies for is not yet in ReceivedRewards.
			var recievables = EvtParade.Current.rewards.FindAll (r => r.CanReceive (Summary));
			foreach (var reward in recievables) {
				if (!ReceivedRewards.Exists (rr => rr.ReceivedRewardId == reward.id))
					return true;
			}
			return false;
		}
	}
}

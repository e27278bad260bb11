/*
 * Tracks one participation in another player's parade. A missing id marks it as new, and its
 * members are rebuilt from data on each Update. It expires at its own expiry time or when the
 * current event ends, whichever comes first.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniLinq;
using UniPromise;
using Model;

public class ParadeParticipationModel {
	protected Data.ParadeParticipation data;

	public ParadeParticipationModel(Data.ParadeParticipation data) {
		Update(data);
	}

	public int Id { get { return this.data.id ?? 0; } }
	public string ParadeOwnerName { get { return this.data.paradeOwnerName; } }
	public List<ParadeMemberModel> Members { get; private set; }
	public bool IsNew { get { return this.data.id == null; } }
	public bool IsExpired {
		get {
			return (this.data.expiresAt != null && this.data.expiresAt <= GameTime.Now) ||
				   EvtParade.Current.endAt <= GameTime.Now;
		}
	}
	public bool IsFinished { get { return this.data.finished; } }

	public void Update(Data.ParadeParticipation data) {
		this.data = data;
		Members = data.members.Select(d => new ParadeMemberModel(d)).ToList();

		// A saved participation with no members left is marked finished locally.
		if (!IsNew && Members.Count == 0) {
			this.data.finished = true;
		}
	}

	/// <summary>
	/// Applies the same update rules to the other model's data.
	/// </summary>
	public void Update(ParadeParticipationModel model) {
		Update(model.data);
	}

	public Promise<ParadeParticipationResultModel> ReceiveRewards() {
		return Api.ParadeParticipationApi.ReceiveRewards(this).Select(d => new ParadeParticipationResultModel(d));
	}
}

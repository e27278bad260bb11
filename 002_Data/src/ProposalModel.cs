/*
 * Holds one proposal between two avatars and forwards each action on it to the sent-proposal or
 * received-proposal API. Display flags are persisted per proposal id through ProposalStorage.
 * Accept copies the server's reward points and state back onto this instance. Static helpers score
 * avatar affinity and split error text.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UniRx;
using UniPromise;
using UnityEngine;
using Data;

public class ProposalModel : BaseModel
{
	public enum Approach
	{
		Direct   = 0, 
		Arranged = 1
	};

	public enum State {
		Pending  = 0,
		Hesitant = 1,
		Rejected = 2,
		Accepted = 3
	}

	public Approach approach;
	public int fromAvatarId;
	public int toAvatarId;
	public int compatibility;
	public int fromRewardRankPoint;
	public int toRewardRankPoint;
	public AvatarModel fromAvatar;
	public AvatarModel toAvatar;
	public State state;
	public GameTime invalidateAt;
	public int? mstProposalRejectMessageId;

	public ProposalModel() {}

	public bool Pending { get { return state == State.Pending; } }
	public bool Hesitant { get { return state == State.Hesitant; } }
	public bool Rejected { get { return state == State.Rejected; } }
	/// <summary>
	/// Becomes true once the current game time reaches invalidateAt, inclusive.
	/// </summary>
	public bool IsInvalid { get { return GameTime.Now >= invalidateAt; } }

	/// <summary>
	/// Direction comes from which avatar object is attached, not from the ids; ProposalCollection
	/// sorts proposals by these flags.
	/// </summary>
	public bool IsSent { get { return toAvatar != null; } }
	public bool IsReceived { get { return fromAvatar != null; } }

	public string approachString
	{
		get {
			// Any approach value outside the two cases yields an empty string.
			string ret = string.Empty;
			switch (approach) {
			case Approach.Direct: ret = Localization.Get("ProposalModel.Approach.Direct"); break;
			case Approach.Arranged: ret = Localization.Get("ProposalModel.Approach.Arranged"); break;
			}
			return ret;
		}
	}

	public bool ShowedOffer {
		get {
			// Each get and set finds or creates the stored record by id, and the setter saves it
			// at once. The proposal therefore needs a non-null id.
			var rec = ProposalStorage.FindOrCreate(this.id.Value);
			return rec.showedOffer;
		}
		set {
			var rec = ProposalStorage.FindOrCreate(this.id.Value);
			rec.showedOffer = value;
			rec.Save();
		}
	}

	public bool ShowedRejected {
		get {
			var rec = ProposalStorage.FindOrCreate(this.id.Value);
			return rec.showedRejected;
		}
		set {
			var rec = ProposalStorage.FindOrCreate(this.id.Value);
			rec.showedRejected = value;
			rec.Save();
		}
	}

	public static ProposalModel CreateTutorialDummyModel(AvatarModel avatar)
	{
		var model = new ProposalModel();
		// Setting fromAvatar makes IsReceived true. Both ids are the avatar's own id, or 0 when it
		// has none.
		model.fromAvatar = avatar;
		model.fromAvatarId = avatar.id.GetValueOrDefault();
		model.toAvatarId = avatar.id.GetValueOrDefault();
		model.state = State.Pending;
		return model;
	}

	public static Promise<List<ProposalModel>> Proposals()
	{
		return Api.AvatarApi.Proposals();
	}
	
	public static Promise<ProposalModel> Create(int fromAvatarId, int toAvatarId, Approach approach)
	{
		return SentProposalApi.Create(fromAvatarId, toAvatarId, approach);
	}

	public Promise<Unit> Cancel(bool isUseCrystal = false)
	{
		return SentProposalApi.Cancel(this, isUseCrystal);
	}

	public Promise<ProposalResultPoint> CheerUp()
	{
		return SentProposalApi.CheerUp(this);
	}

	public Promise<Unit> Wedded()
	{
		return SentProposalApi.Wedded(this);
	}

	public Promise<bool> Retry(bool isUseCrystal)
	{
		return SentProposalApi.Retry(this, isUseCrystal).Select(result => result.result);
	}

	public Promise<ProposalModel> Accept()
	{
		// Once the call succeeds, the returned reward points and state are copied onto this
		// instance, so callers holding it see the new state.
		return Api.ReceivedProposalApi.Accept(this).Done(proposal => {
			this.fromRewardRankPoint = proposal.fromRewardRankPoint;
			this.toRewardRankPoint = proposal.toRewardRankPoint;
			this.state = proposal.state;
		});
	}

	public Promise<ProposalResultPoint> Reject(int? mstRejectMessageId)
	{
		return Api.ReceivedProposalApi.Reject(this, mstRejectMessageId);
	}

	public Promise<ProposalResultPoint> RejectAll(List<int> fromAvatarIds, int? mstRejectMessageId) 
	{
		return Api.ReceivedProposalApi.RejectAll(this, fromAvatarIds, mstRejectMessageId);
	}

	public Promise<Unit> ReceivedWedded()
	{
		return Api.ReceivedProposalApi.ReceivedWedded(this);
	}

	public static Promise<List<FriendModel>> FriendsFor(AvatarModel toAvatar)
	{
		return Api.ReceivedProposalApi.FriendsFor(toAvatar);
	}

	public static int AffinityPoint(AvatarModel fromAvatar, AvatarModel toAvatar, Model.MstRank myRank, Model.MstRank targetRank)
	{
		// Logs and returns -1 when either rank is missing.
		if (myRank == null || targetRank == null) {
			Debug.LogError("Error: not found MstRank.");
			return -1;
		}

		// level
		var levelPoint = (targetRank.Level - myRank.Level) * 3;

		// age
		var agePoint = fromAvatar.Age - toAvatar.Age;

		// charm
		var charmPoint = toAvatar.ability.charm;

		// personality
		var personalityPoint = -Mathf.Abs(toAvatar.ability.personality - fromAvatar.ability.favorite) / 2;

		// total
		var point = levelPoint + agePoint + charmPoint + personalityPoint;

		// Example: target rank level 5 against own level 3 gives 6; ages 25 and 22 give 3; charm
		// is 10; personality 40 against favorite 30 gives -5. The total is 14, and odd gaps
		// truncate, so 7 gives -3. A negative total such as -8 with a proposer personality of 30
		// gains 20, giving 12. A personality of 50 or more adds nothing.
		if (point < 0) {
			var inflationPoint = Mathf.Clamp((50 - fromAvatar.ability.personality), 0, int.MaxValue); // 最低 0 ポイント補正
			point += inflationPoint;
		}

		return point;
	}

	public static Dictionary<string, string> ErrorMassageSplit(string err)
	{
		var dic = new Dictionary<string, string>{};
		string[] errList = {"WindowComment", "AvatarComment"};
		var errMsgList = err.Split('|');

		// Splits on '|' into WindowComment, then AvatarComment. Missing parts get the localized
		// default and extra parts are dropped. So "a" gives a and the default, while "a|b|c" gives
		// a and b.
		for (int i = 0; i < errList.Length; i++) {
			var errMsg = Localization.Get("ProposalModel.DefaultErrMessage");
			if (i < errMsgList.Length) {
				errMsg = errMsgList[i];
			}
			dic.Add(errList[i], errMsg);
		}
		return dic;
	}
}

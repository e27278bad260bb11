/*
 * Read-only view of the server's reward result for a parade participation: owner nickname, avatar
 * ids and reward points.
 */
using System.Collections.Generic;

public class ParadeParticipationResultModel {
	Data.ParadeParticipationResult data;

	public ParadeParticipationResultModel(Data.ParadeParticipationResult data) {
		this.data = data;
	}

	public string OwnerNickname { get { return data.ownerNickname; } }
	public List<int> AvatarIds { get { return data.avatarIds; } }
	public int RankPoint { get { return data.rankPoint; } }
	public int Money { get { return data.money; } }
	public int ExpPoint { get { return data.exp; } }
	public int CheerPoint { get { return data.cheerPoint; } }
	public int TimeBonusPoint { get { return data.timeBonusPoint; } }
}

/*
 * Starts the rejection cut-in from a proposal, taking both avatars and its reject message id from
 * it.
 */
using UnityEngine;

// プロポーズの拒否シーケンス処理
public class SequenceProposalMarriageFail : SequenceMarriageFail {

	// 初期化
	public void Initialize(ProposalModel proposal){
		Initialize(proposal.fromAvatar, proposal.toAvatar, proposal.mstProposalRejectMessageId);
	}
}

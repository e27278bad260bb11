/// <summary>
/// Marriage-success sequence built from a sent proposal. IsEqual is true only when this sequence's
/// proposal and the given one are both non-null with equal ids.
/// </summary>
public class SequenceProposalMarriageSuccess : SequenceMarriageSuccess
{
    private ProposalModel sentModel;

    public bool IsEqual(ProposalModel proposal)
    {
        return sentModel?.id is int id && proposal?.id is int pid && pid == id;
    }

    public void Initialize(AvatarModel from, ProposalModel proposal)
    {
        AvatarModel to = proposal.toAvatar;
        int rp = proposal.fromRewardRankPoint;
        base.Initialize(from, to, rp);
        sentModel = proposal;
    }
}

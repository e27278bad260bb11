/*
 * Marry-in sequence for a received proposal, taking its rank points from the proposal. If no
 * target avatar was given, it is fetched by ID from the avatar API before the marry-in cut-in and
 * rank points.
 */
using System.Collections;
using UniRx;
using UnityEngine;

public class SequenceProposalMarry : SequenceMarry
{
    private ProposalModel receivedModel;

    public void Initialize(AvatarModel to, ProposalModel received)
    {
        Initialize(to, received.toRewardRankPoint);
        receivedModel = received;
    }

    /// <summary>
    /// False when either proposal is null; otherwise compares ids.
    /// </summary>
    public bool IsEqual(ProposalModel proposal)
    {
        return receivedModel?.id is int id && proposal?.id is int pid && pid == id;
    }

    protected override IEnumerator Flow()
    {
        if (toAvatar == null)
        {
            // Only a received proposal may fetch the avatar; anything else logs an error and ends
            // the sequence.
            if (receivedModel != null && receivedModel.IsReceived)
            {
                yield return ShowToAvatar();
            }
            else
            {
                Debug.LogError("Error: invalid parameters.");
                yield break;
            }
        }

        yield return PlayMarryCutin();
        IngameController.Instance.AddRankPoint(rankPoint, Vector3.zero, IconLauncher.Type.Homing);
    }

    private IEnumerator ShowToAvatar()
    {
        bool finish = false;
        Api.AvatarApi.Show(receivedModel.toAvatarId).Done(
            (AvatarModel model) =>
            {
                finish = true;
                toAvatar = model;
            }).AddTo(this);
        while (!finish)
        {
            yield return null;
        }
    }
}

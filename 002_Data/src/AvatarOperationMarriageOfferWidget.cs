/*
 * Shows the buttons for one proposal in a list of marriage proposals. Hesitant proposals get the
 * agony buttons and others get the offer buttons. Each Avatar assignment looks up the proposal
 * sent by that avatar, so accept and reject pass on the proposal matching the current avatar.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UniRx;

public class AvatarOperationMarriageOfferWidget : AvatarOperationBase
{
    [SerializeField]
    GameObject offerButtons;
    [SerializeField]
    GameObject agonyButtons;

    ProposalModel proposal;
    List<ProposalModel> proposals;

    public Action<ProposalModel> onAccept;
    public Action<ProposalModel> onReject;

    public void Initialize(List<ProposalModel> proposals, int index)
    {
        proposal = proposals[index];
        this.proposals = proposals;
        // The base Initialize does not call UpdateWidget, so the buttons are set only when Avatar
        // is assigned.
        Initialize(proposal.fromAvatar);
    }

    protected override void UpdateWidget()
    {
        // Matched by the sender avatar's id, so moving to another avatar in the list also changes
        // the proposal passed to onAccept and onReject.
        proposal = proposals.Find(p => p.fromAvatar.id == avatar.id);

        var isHesitant = proposal.Hesitant;

        this.offerButtons.SetActive(!isHesitant);
        this.agonyButtons.SetActive(isHesitant);
    }

    public void OnAcceptButton()
    {
        if (onAccept != null)
        {
            onAccept(proposal);
        }
    }

    public void OnRejectButton()
    {
        if (onReject != null)
        {
            onReject(proposal);
        }
    }
}

/*
 * Builds the row for an avatar whose proposal is in progress. The base sets up the name and the
 * avatar's own panel, then this class shows the arranged label, the heart or arrow state and a
 * second panel for the partner.
 */
using UnityEngine;


public class ChurchApproaching : ChurchContentBase
{
	[SerializeField]
	GameObject arrangedMarriageLabel;

	[SerializeField]
	GameObject heart;

	[SerializeField]
	GameObject arrowRight;

	[SerializeField]
	GameObject arrowLeft;

	[SerializeField]
	Transform partnerAvatarPanelRoot;

	protected NGUIAvatarControl partnerControl;

	public void Initialize(int n, AvatarModel avatar, ProposalModel proposal)
	{
		Initialize(n, avatar);

		bool isArrangedMarriage = (proposal.approach == ProposalModel.Approach.Arranged);
		arrangedMarriageLabel.SetActive(isArrangedMarriage);
		// A hesitant proposal shows the left arrow and hides the heart and right arrow; otherwise
		// it is the reverse.
		heart.SetActive(!proposal.Hesitant);
		arrowLeft.SetActive(proposal.Hesitant);
		arrowRight.SetActive(!proposal.Hesitant);

		var partnerAvatarPanel = avatarPanelPrefab.InstantiateTo<AvatarPanel>(partnerAvatarPanelRoot);

		// Default options are copied and adjusted before assignment, and the partner panel reads
		// them during Initialize.
		var option = AvatarPanel.IconOption.Default;
		option.enableProposalIfOtherAvatar = true;
		option.proposalSent = false;
		option.proposalReceived = false;
		option.proposalHesitant = true;
		partnerAvatarPanel.Option = option;
		partnerAvatarPanel.Initialize(proposal.toAvatar, Game.User.Proposals.Sent, false);
	}

	public void OnApproachingButton()
	{
		if (onApproachingButton != null)
			onApproachingButton(this, avatarModel);
	}
}

/*
 * One row in the send-proposal list. Initialize stores the candidate avatar (from_avatar), the
 * target avatar, the target's owner and the callbacks, then builds the row. The row holds an
 * avatar panel with the proposals the candidate has received, an operation widget that sends the
 * proposal and reports success or error, and a name view. OnDetail passes the candidate back to
 * the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SendProposalAvatarSelectItem : MonoBehaviour
{
	[SerializeField]
	private Prefab operationSendProposalPrefab;

	[SerializeField]
	private Prefab avatarPanelPrefab;

	[SerializeField]
	private GameObject avatarPanelRoot;

	[SerializeField]
	private GameObject operationSendProposalRoot;

	[SerializeField]
	private UIAvatarNameView avatarName;

	private AvatarModel from_avatar;

	private AvatarModel to_avatar;

	private UserProfileModel to_playner;

	private Action onProposeSuccess;

	private Action<string> onProposeError;

	private Action<AvatarModel> onDetail;

	public void Initialize(AvatarModel from_avatar, AvatarModel to_avatar, UserProfileModel to_playner, Action onProposeSuccess, Action<string> onProposeError, Action<AvatarModel> onDetail)
	{
		this.from_avatar = from_avatar;
		this.to_avatar = to_avatar;
		this.to_playner = to_playner;
		this.onProposeSuccess = onProposeSuccess;
		this.onProposeError = onProposeError;
		this.onDetail = onDetail;
		SetupContents();
	}

	private void SetupContents()
	{
		// Gathers the proposals in the user's received list that are addressed to this candidate,
		// for the avatar panel to show.
		List<ProposalModel> list = Game.User.Proposals.Received.FindAll((ProposalModel p) => p.toAvatarId == from_avatar.id);
		AvatarPanel avatarPanel = avatarPanelPrefab.InstantiateTo<AvatarPanel>(avatarPanelRoot.transform);
		avatarPanel.Initialize(from_avatar, list, true);
		AvatarOperationSendProposal avatarOperationSendProposal = operationSendProposalPrefab.InstantiateTo<AvatarOperationSendProposal>(operationSendProposalRoot.transform);
		// The success and error callbacks go straight to the operation widget. This row does not
		// handle them itself.
		avatarOperationSendProposal.Initialize(from_avatar, to_avatar, to_playner, onProposeSuccess, onProposeError);
		avatarName.Initialize(from_avatar);
	}

	public void OnDetail()
	{
		// onDetail has no null check, so Initialize must have been given a callback before the
		// detail button is used.
		onDetail(from_avatar);
	}
}

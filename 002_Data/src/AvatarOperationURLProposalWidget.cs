/*
 * Shows a gender-specific comment for one avatar and a send button; a click hands that avatar to
 * the callback given to Initialize.
 */
using UnityEngine;
using System;

public class AvatarOperationURLProposalWidget : AvatarOperationBase
{
	[SerializeField] private Prefab selectAvatarPrefab;
	[SerializeField] private UILabel commentLabel;

	private Action<AvatarModel> onSendProposal;

	#region init, update

	public void Initialize(AvatarModel avatar, Action<AvatarModel> onSendProposal)
	{
		this.avatar = avatar;
		this.onSendProposal = onSendProposal;

		UpdateWidget();
	}

	protected override void UpdateWidget()
	{
		// 性別フラグによって提案内容を変える
		if (avatar.IsFemale)
		{
			commentLabel.text = Localization.Get("AvatarOperationURLProposalWidget.Comment.FromFemaleAvatar");
		}
		else
		{
			commentLabel.text = Localization.Get("AvatarOperationURLProposalWidget.Comment.FromMaleAvatar");
		}
	}

	#endregion

	#region UI events

	public void OnSendProposal()
	{
		// onSendProposal is set only by Initialize, so this must not run before it.
		onSendProposal(avatar);
	}

	#endregion
}

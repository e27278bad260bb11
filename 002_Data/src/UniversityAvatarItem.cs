/*
 * Shows one avatar row in the university list: the name, a panel instantiated under
 * avatarPanelPosition whose control also drives the icon, and an entry or enrolled badge.
 * Initialize must run before ChangeAvatarAnimation, which uses that panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public class UniversityAvatarItem : MonoBehaviour
{
	[SerializeField]
	Prefab avatarPanelPrefab;

	[SerializeField]
	Transform avatarPanelPosition;

	[SerializeField]
	NGUIAvatarIcon avatarIcon;

	[SerializeField]
	UIAvatarNameView nameView;

	[SerializeField]
	GameObject enrollingIcon;

	[SerializeField]
	GameObject entryingIcon;

	AvatarModel avatar;
	public AvatarModel Avatar{ get{ return avatar; } }

	AvatarPanel avatarPanel;
	public Action<AvatarModel> onSelect;

	public void Initialize (AvatarModel model, List<ProposalModel> proposalModels)
	{
		avatar = model;

		nameView.Initialize (avatar);
		avatarPanel = avatarPanelPrefab.InstantiateTo<AvatarPanel> (avatarPanelPosition);
		avatarPanel.Initialize (avatar, proposalModels, false);
		avatarIcon.SetNGUIAvatar (avatarPanel.Control);

		SetUniversityIcon ();
	}

	void SetUniversityIcon ()
	{
		// Both badges are cleared first, so at most one shows. An avatar with an entry in progress
		// gets the entry badge even if it is also enrolled.
		entryingIcon.SetActive (false);
		enrollingIcon.SetActive (false);
		if (IngameController.Instance.Universities.ExistEntryingAvatar (avatar)) {
			// エントリー中
			entryingIcon.SetActive (true);
		} else if (avatar.IsEnrolledInUniversity) {
			// 学生中
			enrollingIcon.SetActive (true);
		}
	}

	public void ChangeAvatarAnimation (AnimationRequest anim)
	{
		avatarPanel.Control.ChangeAnimation (anim);
	}

	public void OnAvatarSelect ()
	{
		if (onSelect != null) {
			onSelect (avatar);
		}
	}
}

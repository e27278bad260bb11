/*
 * List entry for one avatar: Initialize shows its name and creates an avatar panel plus a
 * work-efficiency slider bound to that panel's control, and a tap passes the avatar to onSelect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SchoolAvatarItem : MonoBehaviour {

	[SerializeField]
	private Prefab avatarPanelPrefab;
	[SerializeField]
	private Transform avatarPanelPosition;
	[SerializeField]
	private GameObject sliderPos;
	[SerializeField]
	private Prefab avatarWorkEfficiencySliderPrefab;
	[SerializeField]
	private UIAvatarNameView nameView;

	private AvatarModel avatar;

	public Action<AvatarModel> onSelect;

	public void Initialize(AvatarModel model, List<ProposalModel> proposalModels) {
		avatar = model;

		nameView.Initialize(avatar);

		var panel = avatarPanelPrefab.InstantiateTo<AvatarPanel>(avatarPanelPosition);
		panel.Initialize(avatar, proposalModels, false);

		var slider = avatarWorkEfficiencySliderPrefab.InstantiateTo<AvatarWorkEfficiencySlider>(sliderPos.transform);
		slider.SetNGUIAvatar(panel.Control);
		slider.SetWorkEfficiency(avatar.ability.WorkEfficiency);
	}

	public void AvatarListItemsTap() {
		// Does nothing when no onSelect handler is set.
		if (onSelect != null) onSelect(avatar);
	}
}

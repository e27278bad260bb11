/*
 * Shows one avatar in a panel and lets the left and right buttons cycle through a list of avatars,
 * wrapping at both ends. Initialize stores the avatar and list, creates the panel once with the
 * chosen icon option, snapshots the user's proposals and redraws. Every switch or direct show
 * calls the overridable UpdateWidget, which reloads the panel with the current avatar and
 * proposals and enables the buttons only when the list holds more than one avatar. The Show…Effect
 * methods pass a localized stat or skill name and an amount to the panel's power-up effect.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public abstract class AvatarSwitchBase : MonoBehaviour {
	[SerializeField] private Prefab avatarPanelPrefab;
	[SerializeField] private Transform avatarPanelPosition;
	[SerializeField] protected UIButton leftButton;
	[SerializeField] protected UIButton rightButton;
	[SerializeField] private NGUIAvatarIcon avatarIcon;

	/// <summary>
	/// Applied only when the panel is first created, so IconOption has to be set before the first
	/// Initialize.
	/// </summary>
	AvatarPanel.IconOption iconOption = AvatarPanel.IconOption.Default;
	public AvatarPanel.IconOption IconOption {
		set { iconOption = value; }
	}

	// 切り替え対象の全アバターのモデルクラス
	protected List<AvatarModel> allAvatars;
	// 現在表示中のアバターのモデルクラス
	protected AvatarModel avatar;

	protected AvatarPanel avatarPanel;

	/// <summary>
	/// A new list built on each Initialize, so later changes to the user's proposals are not seen
	/// until Initialize runs again.
	/// </summary>
	protected List<ProposalModel> proposals;

	/// <summary>
	/// Called with the new index and avatar after a left or right switch; ShowDirectlyAvatar does
	/// not call it.
	/// </summary>
	public Action<int, AvatarModel> OnChangeAvatar;

	public virtual void Initialize(AvatarModel model, List<AvatarModel> allAvatarModels) {
		avatar = model;
		allAvatars = allAvatarModels;
		// The panel is created on the first Initialize and reused on later calls.
		if(avatarPanel == null) {
			avatarPanel = avatarPanelPrefab.InstantiateTo<AvatarPanel>(avatarPanelPosition);
			avatarPanel.Option = iconOption;
		}

		proposals = new List<ProposalModel>(Game.User.Proposals.ToList());

		UpdateWidget();
	}

	protected virtual void UpdateWidget() {
		avatarPanel.Initialize(avatar, proposals);
		avatarIcon.SetNGUIAvatar(avatarPanel.Control);
		// Only buttons whose objects are active are updated; inactive ones keep their previous
		// enabled state.
		bool isSwitchButtonsActive = allAvatars.Count > 1;
		if(leftButton != null && leftButton.gameObject.activeSelf) leftButton.isEnabled = isSwitchButtonsActive;
		if(rightButton != null && rightButton.gameObject.activeSelf) rightButton.isEnabled = isSwitchButtonsActive;
	}

	public void ShowIntelligenceUpEffect(int val) {
		avatarPanel.ShowPowerUpEffect(Localization.Get("Common.Avatar.Ability.Intelligence"), val);
	}

	public void ShowVitalityUpEffect(int val) {
		avatarPanel.ShowPowerUpEffect(Localization.Get("Common.Avatar.Ability.Vitality"), val);
	}

	public void ShowCharmUpEffect(int val) {
		avatarPanel.ShowPowerUpEffect(Localization.Get("Common.Avatar.Ability.Charm"), val);
	}

	public void ShowPersonalityUpEffect(int val) {
		avatarPanel.ShowPowerUpEffect(Localization.Get("Common.Avatar.Ability.Personality"), val);
	}

	/// <summary>
	/// Skill effects wrap the skill name in the "Common.Avatar.Skill.Name" format, while the
	/// ability effects above pass the bare name.
	/// </summary>
	public void ShowFarmingSkillUpEffect(int val) {
		avatarPanel.ShowPowerUpEffect(Localization.Format("Common.Avatar.Skill.Name", Localization.Get("Common.Avatar.Skill.Farming")), val);
	}
	public void ShowFishingSkillUpEffect(int val) {
		avatarPanel.ShowPowerUpEffect(Localization.Format("Common.Avatar.Skill.Name", Localization.Get("Common.Avatar.Skill.Fishing")), val);
	}
	public void ShowHuntingSkillUpEffect(int val) {
		avatarPanel.ShowPowerUpEffect(Localization.Format("Common.Avatar.Skill.Name", Localization.Get("Common.Avatar.Skill.Hunting")), val);
	}
	public void ShowMiningSkillUpEffect(int val) {
		avatarPanel.ShowPowerUpEffect(Localization.Format("Common.Avatar.Skill.Name", Localization.Get("Common.Avatar.Skill.Mining")), val);
	}
	public void ShowSmithingSkillUpEffect(int val) {
		avatarPanel.ShowPowerUpEffect(Localization.Format("Common.Avatar.Skill.Name", Localization.Get("Common.Avatar.Skill.Smithing")), val);
	}
	public void ShowCookingSkillUpEffect(int val) {
		avatarPanel.ShowPowerUpEffect(Localization.Format("Common.Avatar.Skill.Name", Localization.Get("Common.Avatar.Skill.Cooking")), val);
	}
	public void ShowTailoringSkillUpEffect(int val) {
		avatarPanel.ShowPowerUpEffect(Localization.Format("Common.Avatar.Skill.Name", Localization.Get("Common.Avatar.Skill.Tailoring")), val);
	}
	public void ShowTalkingSkillUpEffect(int val) {
		avatarPanel.ShowPowerUpEffect(Localization.Format("Common.Avatar.Skill.Name", Localization.Get("Common.Avatar.Skill.Talking")), val);
	}
	public void ShowVoyagingSkillUpEffect(int val) {
		avatarPanel.ShowPowerUpEffect(Localization.Format("Common.Avatar.Skill.Name", Localization.Get("Common.Avatar.Skill.Voyaging")), val);
	}

	public void UpdateLookingPartnerIcon() {
		avatarPanel.UpdateLookingPartnerIcon();
	}

	/// <summary>
	/// The target is not checked against allAvatars; if it is absent, IndexOf later returns -1, so
	/// a left press goes to the last avatar (-2 wraps) and a right press goes to the first (index
	/// 0).
	/// </summary>
	public void ShowDirectlyAvatar(AvatarModel targetAvatar) {
		avatar = targetAvatar;
		UpdateWidget();
	}

	public void OnLeftButton() {

		// With zero or one avatar there is nothing to switch to, and the callback is not called.
		if(allAvatars.Count <= 1)
			return;

		int index = allAvatars.IndexOf(avatar);
		--index;
		// Wraps to the end: with three avatars at index 0, the index becomes -1 and then 2.
		if(index < 0) {
			index = allAvatars.Count - 1;
		}

		avatar = allAvatars[index];

		if(OnChangeAvatar != null) OnChangeAvatar(index, avatar);

		UpdateWidget();
	}

	public void OnRightButton() {

		if(allAvatars.Count <= 1)
			return;

		int index = allAvatars.IndexOf(avatar);
		++index;
		// Wraps to the start: with three avatars at index 2, the index becomes 3 and then 0.
		if(index >= allAvatars.Count) {
			index = 0;
		}

		avatar = allAvatars[index];
		if(OnChangeAvatar != null) OnChangeAvatar(index, avatar);

		UpdateWidget();
	}
}

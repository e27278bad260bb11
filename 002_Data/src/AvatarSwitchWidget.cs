/*
 * Extends the avatar switcher by hiding the switch buttons unless there are at least two avatars,
 * enlarging the panel, and for NPC avatars swapping the background for the newcomer campaign view
 * and adding a rarity idle animation with an effect created on first need. The costume button is
 * turned off on initialization and for non-NPC avatars, and a button handler opens the default
 * costume window for the current avatar.
 */
using UnityEngine;
using System.Collections.Generic;

public class AvatarSwitchWidget : AvatarSwitchBase {
	[SerializeField] private GameObject backGround;
	[SerializeField] private NewComerCampaignView campaignView;
	[SerializeField] private GameObject costumeButton;

	private GameObject effect;

	public override void Initialize(AvatarModel model, List<AvatarModel> allAvatarModels) {
		base.Initialize(model, allAvatarModels);
		
		// 引数で渡されたアバター数が２人以上なら、左右ボタンを表示する。
		bool isSwitchButtonActive = (allAvatarModels != null && allAvatarModels.Count > 1);
		// The base class only sets isEnabled on active buttons, so hiding them here means later
		// redraws leave them alone.
		SwitchButtonActive(isSwitchButtonActive);

		costumeButton.SetActive(false);
	}

	private void SwitchButtonActive(bool isSwitchButtonsActive) {
		leftButton.gameObject.SetActive(isSwitchButtonsActive);
		rightButton.gameObject.SetActive(isSwitchButtonsActive);
	}

	/// <summary>
	/// The effect is created on the first request to show it and afterwards only toggled; a request
	/// to hide it before it exists does nothing.
	/// </summary>
	private void EnableEffect(bool active) {
		if(effect == null && !active)
			return;

		if(effect == null) {
			Prefab prefab = SharedPrefab.Find("UIEffRarity");
			effect = prefab.InstantiateTo(avatarPanel.AvatarView.transform);
			// Placed at the avatar view's centre point within that view.
			effect.transform.localPosition = avatarPanel.AvatarView.Center;
		}
		effect.SetActive(active);
	}

	protected override void UpdateWidget() {
		base.UpdateWidget();
		avatarPanel.SetScale(1.5f);
		// For non-NPC avatars the effect is not touched, and the campaign view and background take
		// their default states.
		if(avatar is NpcAvatarModel) {
			var npcAvatar = avatar as NpcAvatarModel;
			bool isNewComer = npcAvatar.IsNewComer;
			campaignView.gameObject.SetActive(isNewComer);
			backGround.SetActive(!isNewComer);
			if(npcAvatar.IsRare) {
				avatarPanel.AvatarView.AnimationRequest = AnimationRequest.Avatar.Idle("Rarity");
				EnableEffect(true);
			} else {
				avatarPanel.AvatarView.AnimationRequest = AnimationRequest.Avatar.Idle(null);
				EnableEffect(false);
			}
		} else {
			campaignView.gameObject.SetActive(false);
			backGround.SetActive(true);
			costumeButton.SetActive(false);
		}
	}

	/// <summary>
	/// The window takes its theme from the nearest BaseUI above this widget.
	/// </summary>
	public void OnPreviewDefaultCostumeButton() {
		AvatarDefaultCostumeWindow window = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarDefaultCostumeWindow>();
		window.Initialize(avatar, GetComponentInParent<BaseUI>().Theme);
	}
}

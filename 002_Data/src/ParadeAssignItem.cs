/*
 * One selectable member row in an assignment list. It stores the member, comparer and two
 * callbacks, and shows a loading icon until the member's avatar arrives. It then fills the avatar
 * panel, name, score label and optional friend label. The avatar panel is created once and reused
 * when the row is initialized again for a different member, and the button handlers pass this row
 * to the stored callbacks.
 */
using UnityEngine;
using System;
using UniRx;


public class ParadeAssignItem : MonoBehaviour
{
	public ParadeMemberModel Member {
		get { return member; }
	}

	public bool Selection {
		set { selection.SetActive (value); }
		get { return selection.activeSelf; }
	}

	bool Joined {
		set { joinedLabel.SetActive(value); }
		get { return joinedLabel.activeSelf; }
	}


	[SerializeField] Transform avatarPanelRoot = null;
	[SerializeField] Prefab avatarPanelPrefab = null;
	[SerializeField] UIAvatarNameView nameView = null;
	[SerializeField] GameObject joinedLabel = null;
	[SerializeField] ParadeUserOverlayLabel friendLabel = null;
	[SerializeField] GameObject selection = null;
	[SerializeField] ParadeAssignFulfillmentLabel fulfillmentLabel = null;
	[SerializeField] UIButton detailButton = null;
	[SerializeField] Transform loadingIconRoot = null;

	ParadeMemberModel member = null;
	ParadeMemberComparer comparer = null;
	LoadingIcon loadingIcon = null;
	AvatarPanel avatarPanel = null;
	Action<ParadeAssignItem> onSelectAvatar = null;
	Action<ParadeAssignItem> onDetailAvatar = null;


	public void Initialize(
		ParadeMemberModel member,
		ParadeMemberComparer comparer,
		bool joined,
		bool selected,
		Action<ParadeAssignItem> onSelectAvatar,
		Action<ParadeAssignItem> onDetailAvatar)
	{
		this.member = member;
		this.comparer = comparer;
		this.onSelectAvatar = onSelectAvatar;
		this.onDetailAvatar = onDetailAvatar;
		Selection = selected;
		Joined = joined;

		// Created only on the first Initialize; later calls keep the same panel and only
		// re-initialize it.
		if (avatarPanel == null) {
			avatarPanel = avatarPanelPrefab.InstantiateTo<AvatarPanel> (avatarPanelRoot);
			var option = AvatarPanel.IconOption.None;
			option.ob = true;
			avatarPanel.Option = option;
		}

    // A butler member is shown at once with the avatar from DummyAvatarModelFactory.Butler, and
    // its detail button is disabled. No asynchronous load is started.
    if (member.IsButler) {
      detailButton.isEnabled = false;
      SetActiveAvatar (true);
      InitializeAvatar(DummyAvatarModelFactory.Butler());
      return;
    }

    detailButton.isEnabled = true;
    SetActiveAvatar (false);

    // The load can finish after this row was re-initialized for another member, and the identity
    // check drops such late results. AddTo ties the subscription to this component's lifetime.
    member.Avatar.Done (m => {
      if (this.member != member) return;
      SetActiveAvatar (true);
      InitializeAvatar(m);
    })
    .AddTo (this);
	}


	void SetActiveAvatar(bool active)
	{
		// Hiding creates a loading icon only if none exists; showing destroys an existing one.
		if ( ! active && loadingIcon == null) {
			loadingIcon = LoadingIcon.InstantiateTo (loadingIconRoot);
		}
		else if (active && loadingIcon != null) {
			loadingIcon.Destroy ();
		}


		avatarPanel.gameObject.SetActive (active);
		nameView.SetActive (active);
		fulfillmentLabel.gameObject.SetActive (active);
		friendLabel.IsActive = active;
	}


	void InitializeAvatar(AvatarModel avatar)
	{
		avatarPanel.Initialize (avatar, null, false,
			ParadeAssignDecorator.GetAnimationRequest (comparer, member, Joined));

		nameView.Initialize (avatar);
		fulfillmentLabel.Initialize (member, avatar, comparer);

		// SetActiveAvatar switches friendLabel on, so it must be switched off here for members
		// without a foreign user name.
		if (member.HasForeignUserName) {
			friendLabel.IsActive = true;
			friendLabel.SetNGUIAvatar (avatarPanel.Control);
			friendLabel.UserName = member.ForeignUserName;
		}
		else {
			friendLabel.IsActive = false;
		}
	}


	public void OnSelect()
	{
		onSelectAvatar.Invoke (this);
	}


	public void OnDetailButtonClick()
	{
		onDetailAvatar.Invoke (this);
	}
}

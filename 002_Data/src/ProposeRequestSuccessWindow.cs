/*
 * Shows a proposal-success screen with both avatars and raises onClose once the window has
 * disappeared.
 */
using System;
using UnityEngine;

public class ProposeRequestSuccessWindow : WindowUI
{
	public Action onClose;

	[SerializeField]
	private UIAvatarView avatarView;

	[SerializeField]
	private GameObject familyHeadIcon;

	[SerializeField]
	private UIAvatarView partnerAvatarView;

	private AvatarModel myAvatar;

	public void Initialize(AvatarModel my, AvatarModel target)
	{
		myAvatar = my;
		avatarView.Load(myAvatar, null);
		avatarView.Flip = true;
		int? id = target.id;
		// A target without an id gets no partner view loaded.
		if (id.HasValue)
		{
			partnerAvatarView.Load(target, null);
		}
		familyHeadIcon.SetActive(myAvatar.IsHead);
		// Hooks the base class's disappear notification, so onClose fires after the window has
		// gone rather than when closing is requested.
		OnDisappeared = OnClose;
	}

	private void OnClose()
	{
		if (onClose != null)
		{
			onClose();
		}
	}
}

/*
 * One row of the exchanged-avatar list. It shows the avatar's name and a panel spawned from a
 * prefab, and passes its avatar to onAvatarSelect when the row is selected.
 */
using System;
using UnityEngine;

public class ExchangedAvatarListItem : MonoBehaviour
{
	[SerializeField]
	private Prefab avatarPanelPrefab;
	[SerializeField]
	private Transform avatarPanelPosition;
	[SerializeField]
	private UIAvatarNameView nameView;

	private AvatarModel avatar;
	private AvatarPanel avatarPanel;

	public Action<AvatarModel> onAvatarSelect;

	public void Initialize(AvatarModel avatar)
	{
		this.avatar = avatar;

		nameView.Initialize (avatar);

		avatarPanel = avatarPanelPrefab.InstantiateTo<AvatarPanel>(avatarPanelPosition);
		avatarPanel.Initialize(avatar);
	}

	public void OnAvatarSelect()
	{
		if (onAvatarSelect != null)
		{
			onAvatarSelect(avatar);
		}
	}
}

/*
 * One retirement list row: shows an avatar's name and a panel of the proposals it received, and
 * passes the avatar to onSelect when tapped.
 */
using UnityEngine;
using Model;

public class RetirableAvatarItem : MonoBehaviour
{
	[SerializeField]
	UIAvatarNameView nameView;

	[SerializeField]
	Prefab avatarPanelPrefab;

	[SerializeField]
	GameObject avatarPanelRoot;

	AvatarModel avatar;

	public System.Action<AvatarModel> onSelect;

	public void Initialize(AvatarModel model)
	{
		avatar = model;
		nameView.Initialize(avatar);

		// An avatar with no matching proposals gets an empty list.
		var proposals = Game.User.Proposals.Received.FindAll(p => p.toAvatarId == model.id);

		var panel = Util.InstantiateTo<AvatarPanel>(avatarPanelRoot, avatarPanelPrefab);
		panel.Initialize(avatar, proposals);
	}

	public void AvatarListItemsTap()
	{
		if (onSelect != null) onSelect(avatar);
	}
}

/*
 * One row of the participating-avatar list: once the member's avatar is known it fills the avatar
 * name, the parade owner name and a new avatar panel, and it returns a promise for that avatar.
 */
using UnityEngine;
using UniPromise;

public class ParadeParticipatingAvatarListItem : MonoBehaviour
{
	[SerializeField]
	private UILabel paradeOwnerNameLabel;
	[SerializeField]
	private UIAvatarNameView nameView;
	[SerializeField]
	private Prefab uiAvatarPrefab;
	[SerializeField]
	private GameObject uiAvatarPos;

	public Promise<AvatarModel> Initialize (ParadeMemberModel member, string paradeOwnerName)
	{
		// A butler has no avatar to load, so a built-in one is drawn now and returned as an
		// already resolved promise, letting callers wait on every row the same way.
		if (member.IsButler) {
			var avatar = DummyAvatarModelFactory.Butler ();
			InitializeAvatar (avatar, paradeOwnerName);
			return new ResolvedPromise<AvatarModel> (avatar);
		}

		return member.Avatar.Done (avatar => InitializeAvatar (avatar, paradeOwnerName)).AddTo (this);
	}

	private void InitializeAvatar (AvatarModel avatar, string paradeOwnerName)
	{
		nameView.Initialize (avatar);
		paradeOwnerNameLabel.text = paradeOwnerName;

		var uiAvatar = uiAvatarPos.InstantiateTo<AvatarPanel> (uiAvatarPrefab);
		uiAvatar.Initialize (avatar);
	}
}

/*
 * Builds a confirmation dialog that shows a friend's avatar under the message: both factories
 * create the window through the base ConfirmWindow generators, then Initialize adds a
 * PlayerAvatarItem for the given user under descriptionContent.
 */
using UnityEngine;
using Modl = Model;

public class FriendRequestConfirmWindow : ConfirmWindow {

	[SerializeField] GameObject descriptionContent;
	[SerializeField] Prefab playerAvatarItemPrefab;

	public static FriendRequestConfirmWindow GenerateYesNo(string message, FriendUserModel friendUser) {
		var d = ConfirmWindow.GenerateYesNo<FriendRequestConfirmWindow>(message);
		d.Initialize(friendUser);
		return d;
	}

	public static FriendRequestConfirmWindow Generate(string message, FriendUserModel friendUser, string okString, string cancelString = null) {
		var d = ConfirmWindow.Generate<FriendRequestConfirmWindow>(message, okString, cancelString);
		d.Initialize(friendUser);
		return d;
	}

	/// <summary>
	/// Each call instantiates another avatar item, so calling it a second time on one window would
	/// show two avatars.
	/// </summary>
	void Initialize(FriendUserModel friendUser) {
		var userAvatarItem = Util.InstantiateTo<PlayerAvatarItem>(descriptionContent, playerAvatarItemPrefab);
		userAvatarItem.Initialize(friendUser);
	}
}

/*
 * Shows a friend's received and sent avatar counts. When clicked, it opens the exchanged-avatar
 * list for that friend on the stored navigation stack, then raises OnClickButton. Initialize must
 * run before any click, since it supplies both the friend and the navigation.
 */
using System;
using UnityEngine;

public class ExchangedAvatarListButton : MonoBehaviour
{
	[SerializeField]
	private UILabel receivedAvatarCountLabel;
	[SerializeField]
	private UILabel sentAvatarCountLabel;

	private NavigationController navigation;
	private FriendModel friendModel;

	public Action OnClickButton;

	public void Initialize(FriendModel friendModel, NavigationController navigation)
	{
		this.friendModel = friendModel;
		this.navigation = navigation;

		receivedAvatarCountLabel.text = friendModel.ReceivedAvatarCount.ToString();
		sentAvatarCountLabel.text = friendModel.SentAvatarCount.ToString();
	}

	/// <summary>
	/// The list view is opened first, so OnClickButton listeners see it already pushed.
	/// </summary>
	public void OnClick()
	{
		OpenExchangedAvatarListView();
		if (OnClickButton != null)
		{
			OnClickButton();
		}
	}

	private void OpenExchangedAvatarListView()
	{
		var exchangedAvatarListView = SingletonBehaviour<UIManager>.Instance.GenerateUI<ExchangedAvatarListView>();
		navigation.BaseUI.AddChild(exchangedAvatarListView, true);
		navigation.PushUI(exchangedAvatarListView, true);
		exchangedAvatarListView.Initialize(friendModel);
	}
}

/*
 * Base for one church list row. It holds the row's index and avatar and the four button callbacks
 * that subclasses raise, and it sets up the name view and an avatar panel.
 */
using System;
using UnityEngine;
using UniRx;


public class ChurchContentBase : MonoBehaviour
{
	[SerializeField]
	protected Prefab avatarPanelPrefab;

	[SerializeField]
	protected Transform avatarPanelRoot;

	[SerializeField]
	UIAvatarNameView nameView;

	public int num = 0;
	public AvatarModel avatarModel;
	public Action<ChurchContentBase, AvatarModel> onApproachingButton;
	public Action<ChurchContentBase, AvatarModel> onArrangedMarriageButton;
	public Action<ChurchContentBase, AvatarModel> onExtendInventoryButton;
	public Action<ChurchContentBase, AvatarModel> onHeartBrokenButton;

	/// <summary>
	/// Subclasses must call this first, because ChurchView's FindContent and ChangePending read num
	/// and avatarModel.
	/// </summary>
	protected void Initialize(int n, AvatarModel avatar)
	{
		num = n;
		avatarModel = avatar;

		nameView.Initialize(avatarModel);

		var avatarPanel = avatarPanelPrefab.InstantiateTo<AvatarPanel>(avatarPanelRoot);
		avatarPanel.Initialize(avatarModel, Game.User.Proposals.Received, true, null);
	}
}

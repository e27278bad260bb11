/*
 * A navigation screen for choosing which of the user's avatars to send a proposal to a given
 * target avatar. Initialize stores the target and its owner and picks the gender theme. Start then
 * builds the target's panel and owner details and fills the grid with one row for each eligible
 * avatar. Success or error from any row closes the navigation's base UI. The detail action opens
 * an avatar widget view over the same eligible list.
 */
using System.Collections.Generic;
using UnityEngine;

public class SendProposalAvatarSelectView : NavigationUI
{
	[SerializeField]
	private Prefab avatarPanelPrefab;

	[SerializeField]
	private GameObject avatarPanelRoot;

	[SerializeField]
	private UILabel commentLabel;

	[SerializeField]
	private UIAvatarNameView nameView;

	[SerializeField]
	private UILabel ownerRankLabel;

	[SerializeField]
	private UILabel ownerNameLabel;

	[SerializeField]
	private UILabel notFoundLable;

	[SerializeField]
	private GameObject loadingIcon;

	[SerializeField]
	private GameObject targetLoadingIcon;

	[SerializeField]
	private GameObject targetContentsRoot;

	[SerializeField]
	private Prefab itemPrefab;

	[SerializeField]
	private UIGrid grid;

	private AvatarModel avatar;

	private UserProfileModel owner;

	public void Initialize(AvatarModel avatar)
	{
		this.avatar = avatar;
		owner = avatar.UserProfile;
		// A female target gets FemaleTheme and any other target gets MaleTheme.
		base.Theme = ((!avatar.IsMale) ? SharedPrefab.Find<UITheme>("FemaleTheme") : SharedPrefab.Find<UITheme>("MaleTheme"));
		notFoundLable.gameObject.SetActive(false);
		targetContentsRoot.SetActive(false);
	}

	public void OnBack()
	{
		navigation.Back();
	}

	/// <summary>
	/// Unity calls Start after Initialize has run in the same frame, so avatar and owner are set
	/// before SetupContents reads them.
	/// </summary>
	private void Start()
	{
		SetupContents();
	}

	private void SetupContents()
	{
		base.NavigationBar.UpdateView();
		LoadingIcon.InstantiateTo(targetLoadingIcon);
		targetContentsRoot.SetActive(false);
		AvatarPanel avatarPanel = avatarPanelPrefab.InstantiateTo<AvatarPanel>(avatarPanelRoot.transform);
		avatarPanel.Initialize(avatar);
		avatarPanel.SetScale(1.5f);
		avatarPanel.Option = AvatarPanel.IconOption.None;
		nameView.Initialize(avatar);
		ownerNameLabel.text = owner.Nickname;
		ownerRankLabel.text = MstRankDecorator.RankText(owner.MstRank, false);
		// Chooses the female comment only when IsFemale is true, and the male comment otherwise.
		commentLabel.text = ((!avatar.IsFemale) ? Localization.Get("AvatarOperationURLProposalWidget.Comment.FromMaleAvatar") : Localization.Get("AvatarOperationURLProposalWidget.Comment.FromFemaleAvatar"));
		targetContentsRoot.SetActive(true);
		// Removing the children of targetLoadingIcon takes away the spinner added at the start of
		// this method.
		Util.DeleteAllChildren(targetLoadingIcon.transform);
		GenerateListItems();
	}

	private void GenerateListItems()
	{
		LoadingIcon.InstantiateTo(loadingIcon);
		Util.DeleteAllChildren(grid.gameObject.transform);
		bool found = false;
		// Each eligible avatar becomes a row that proposes to the target, passing current as the
		// sender and avatar as the target.
		using (List<AvatarModel>.Enumerator enumerator = MarriageableAvatars().GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				AvatarModel current = enumerator.Current;
				SendProposalAvatarSelectItem sendProposalAvatarSelectItem = itemPrefab.InstantiateTo<SendProposalAvatarSelectItem>(grid.gameObject.transform);
				sendProposalAvatarSelectItem.Initialize(current, avatar, owner, OnProposeSuccess, OnProposeError, OnDetail);
				grid.AddChild(sendProposalAvatarSelectItem.gameObject.transform);
				found = true;
			}
		}
		// The not-found label is shown only when the list is empty. It is hidden in Initialize and
		// never hidden here.
		if (!found)
		{
			notFoundLable.gameObject.SetActive(true);
		}
		Util.DeleteAllChildren(loadingIcon.transform);
		grid.Reposition();
	}

	private void OnProposeSuccess()
	{
		navigation.BaseUI.Close();
	}

	private void OnProposeError(string errMsg)
	{
		navigation.BaseUI.Close();
	}

	private void OnDetail(AvatarModel sender)
	{
		// Rebuilds the list with the same filter that built the grid, so the index matches the
		// rows as long as the avatars have not changed in the meantime.
		AvatarCollection avatarCollection = MarriageableAvatars();
		int index = avatarCollection.FindIndex((AvatarModel a) => a.id == sender.id);
		AvatarWidgetView avatarWidgetView = SingletonBehaviour<UIManager>.Instance.GenerateUI<AvatarWidgetView>("AvatarWidgetView");
		avatarWidgetView.InitializeForSendProposal(avatarCollection, index, avatar, owner, OnProposeSuccess, OnProposeError);
		navigation.BaseUI.AddChild(avatarWidgetView);
		navigation.PushUI(avatarWidgetView);
	}

	private AvatarCollection MarriageableAvatars()
	{
		// An eligible avatar has a gender different from the target's, has CanMarry set, is not
		// married, and has no proposal already sent for it.
		return Game.User.Avatars.FindAll((AvatarModel a) => a.gender != avatar.gender && a.CanMarry && !a.IsMarried && !Game.User.Proposals.SentExists(a));
	}
}

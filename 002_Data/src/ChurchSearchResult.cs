/*
 * Fills one row of the church results from a search model and forwards its three buttons to
 * callbacks set by the list view. The row keeps the whole result list and its index instead of a
 * single model, so the detail callback can receive the full list with the chosen position. Player
 * labels are filled only when the model carries a user, and friend details only when that user is
 * a friend.
 */
using System;
using System.Collections.Generic;
using Model;
using UnityEngine;

public class ChurchSearchResult : MonoBehaviour
{
	[SerializeField]
	private UIAvatarView avatarView;

	[SerializeField]
	private UILabel playerNameLabel;

	[SerializeField]
	private UILabel familyRankLabel;

	[SerializeField]
	private UILabel avatarNameLabel;

	[SerializeField]
	private UILabel ageLabel;

	[SerializeField]
	private UILabel lastAccessedAtLabel;

	[SerializeField]
	private UILabel friendRelationshipLabel;

	[SerializeField]
	private UILabel bothFriendRelationshipLabel;

	[SerializeField]
	private UILabel friendSentAvatarCountLabel;

	[SerializeField]
	private UILabel friendReceiveAvatarCountLabel;

	[SerializeField]
	private GameObject maleIcon;

	[SerializeField]
	private GameObject femaleIcon;

	[SerializeField]
	private GameObject konkatuIcon;

	[SerializeField]
	private GameObject friendRelationshipObject;

	[SerializeField]
	private GameObject bothFriendRelationshipObject;

	[SerializeField]
	private GameObject exchangedAvatarListButtonObject;

	[SerializeField]
	private UIButton arrangedMarriageButton;

	[SerializeField]
	private UIButton detailButton;

	[SerializeField]
	private UIButton exchangedAvatarButton;

	/// <summary>
	/// Shared with the list view and the other rows; index points at this row's entry.
	/// </summary>
	private List<AvatarSearchModel> avatarModels;

	private int index;

	public Action<AvatarSearchModel> onArrangedMarriage;

	public Action<List<AvatarSearchModel>, int> onDetailButton;

	public Action<FriendModel> onExchangedAvatarButton;

	public UIButton ArrangedMarriageButton
	{
		get
		{
			return arrangedMarriageButton;
		}
	}

	public UIButton DetailButton
	{
		get
		{
			return detailButton;
		}
	}

	public UIButton ExchangedAvatarButton
	{
		get
		{
			return exchangedAvatarButton;
		}
	}

	public void Initialize(List<AvatarSearchModel> avatars, int i)
	{
		avatarModels = avatars;
		index = i;
		// SetupView reads avatars[index], so i must be a valid index into the list.
		SetupView(avatars[index]);
	}

	private void SetupView(AvatarSearchModel avatar)
	{
		// The avatar image loads only for models that have an id.
		if (avatar.id.HasValue)
		{
			avatarView.Load(avatarModels[index]);
		}
		// Placeholders that remain when there is no user or no rank.
		playerNameLabel.text = "-";
		familyRankLabel.text = "-";
		if (avatar.user != null)
		{
			UserProfileModel userProfile = avatar.UserProfile;
			playerNameLabel.text = UserDecorator.FamilyName(userProfile);
			MstRank mstRank = userProfile.MstRank;
			if (mstRank != null)
			{
				familyRankLabel.text = MstRankDecorator.RankText(mstRank);
			}
			// Seconds from the user's last access to now, turned into approximate elapsed text.
			int seconds = GameTimeHelper.SubtractSeconds(GameTime.Now, userProfile.LastAccessedAt);
			lastAccessedAtLabel.text = GameTimeHelper.GetAboutTimeText(seconds);
			if (userProfile.IsFriend)
			{
				friendSentAvatarCountLabel.text = avatar.Friend.SentAvatarCount.ToString();
				friendReceiveAvatarCountLabel.text = avatar.Friend.ReceivedAvatarCount.ToString();
				// Exactly one relationship display is active: the mutual one when both are
				// friends, otherwise the one-way one.
				friendRelationshipObject.SetActive(!userProfile.IsBothFriend);
				bothFriendRelationshipObject.SetActive(userProfile.IsBothFriend);
				if (userProfile.IsBothFriend)
				{
					bothFriendRelationshipLabel.text = UserDecorator.ChurchResultFriendRelationshipText(userProfile);
				}
				else if (userProfile.IsFriend)
				{
					friendRelationshipLabel.text = UserDecorator.ChurchResultFriendRelationshipText(userProfile);
				}
			}
			else
			{
				// Non-friends show neither relationship and lose the exchanged-avatar button.
				friendRelationshipObject.SetActive(false);
				bothFriendRelationshipObject.SetActive(false);
				exchangedAvatarListButtonObject.SetActive(false);
			}
		}
		avatarNameLabel.text = avatar.name;
		ageLabel.text = avatar.AgeText();
		maleIcon.SetActive(avatar.IsMale);
		femaleIcon.SetActive(avatar.IsFemale);
		konkatuIcon.SetActive(avatar.MarriageActivity);
	}

	public bool IsReady
	{
		get
		{
			return avatarView.IsReady;
		}
	}

	/// <summary>
	/// Each button handler does nothing when its callback is unset.
	/// </summary>
	public void OnDetailButton()
	{
		if (onDetailButton != null)
		{
			onDetailButton(avatarModels, index);
		}
	}

	public void OnArrangedMarriageButton()
	{
		if (onArrangedMarriage != null)
		{
			onArrangedMarriage(avatarModels[index]);
		}
	}

	public void OnExchangedAvatarListButton()
	{
		if (onExchangedAvatarButton != null)
		{
			onExchangedAvatarButton(avatarModels[index].Friend);
		}
	}
}

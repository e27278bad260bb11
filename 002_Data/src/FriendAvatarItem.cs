/*
 * Shows one user as a row in a friend, request or relation list and sets which action buttons
 * appear. Each of the three public setup methods stores the user, its request or friend model and
 * the navigation controller. It then maps its input to a private FriendStatus and hands that to
 * SwitchingView, which fills the thumbnail and labels and toggles the buttons. The button handlers
 * later raise the public callbacks with the stored models, so a setup method must run before any
 * button is pressed. Delete and accept ask for confirmation first, while the other handlers fire
 * at once.
 */
using System;
using UnityEngine;

public class FriendAvatarItem : MonoBehaviour
{
	private enum FriendStatus
	{
		Friend,
		FriendRequestSent,
		FriendRequestReceived,
		Tugutomo,
		TugutomoRequestSent,
		TugutomoRequestReceived,
		Relative,
		Bookmark,
		Others,
		Block
	}

	/// <summary>
	/// User shown in the row; every setup method sets it and every callback receives it or its Id.
	/// </summary>
	private FriendUserModel friendUser;

	/// <summary>
	/// Set only by the two request-based setups; read by the accept and cancel handlers.
	/// </summary>
	private FriendRequestModel friendRequest;

	/// <summary>
	/// Set only by ReceiveFriendSettings; a request-based setup leaves whatever it held before.
	/// Read by delete, cancel-block and the exchanged-avatar button.
	/// </summary>
	private FriendModel friendModel;

	private NavigationController navigation;

	[SerializeField]
	private GameObject thumbnailObj;

	[SerializeField]
	private GameObject buttonContents;

	[SerializeField]
	private UIButton deleteButton;

	[SerializeField]
	private UIButton offerButton;

	[SerializeField]
	private UIButton acceptButton;

	[SerializeField]
	private UIButton acceptRealButton;

	[SerializeField]
	private UIButton cancelButton;

	[SerializeField]
	private UIButton cancelBlockButton;

	[SerializeField]
	private UIButton goToOtherButton;

	[SerializeField]
	private UILabel familyRankLabel;

	[SerializeField]
	private UILabel userNameLabel;

	[SerializeField]
	private UILabel lastAccessedAtLabel;

	[SerializeField]
	private GameObject exchangedAvatarListButtonPos;

	[SerializeField]
	private Prefab exchangedAvatarListButtonPrefab;

	[SerializeField]
	private GameObject childIconObject;

	/// <summary>
	/// Each handler checks its callback for null, so a callback left unassigned just does nothing.
	/// </summary>
	public Action<int> onGotoOther;

	public Action<FriendUserModel, FriendModel> onDelete;

	public Action<FriendUserModel, FriendCategory> onOffer;

	public Action<FriendUserModel, FriendRequestModel> onAccept;

	public Action<FriendUserModel, FriendRequestModel> onCancel;

	public Action<FriendUserModel, FriendModel> onCancelBlock;

	/// <summary>
	/// A relation user is Relative, which shows the offer button at home. When FriendRequested is
	/// true, the attached request's IsSent picks TugutomoRequestSent or TugutomoRequestReceived.
	/// </summary>
	public void ReceiveFriendRequestSettings(RelationUserModel relationUser, NavigationController navi)
	{
		this.friendUser = relationUser;
		this.friendRequest = relationUser.FriendRequest;
		this.navigation = navi;
		FriendAvatarItem.FriendStatus status = FriendAvatarItem.FriendStatus.Relative;
		if (relationUser.FriendRequested)
		{
			status = ((!this.friendRequest.IsSent) ? FriendAvatarItem.FriendStatus.TugutomoRequestReceived : FriendAvatarItem.FriendStatus.TugutomoRequestSent);
		}
		this.SwitchingView(status);
	}

	/// <summary>
	/// IsForReal picks the FriendRequest pair or the Tugutomo pair, and IsSent then picks sent or
	/// received. For example, IsForReal true and IsSent false gives FriendRequestReceived, which at
	/// home shows only acceptRealButton. The initial Others value is always overwritten.
	/// </summary>
	public void ReceiveFriendRequestSettings(FriendRequestModel friendRequest, NavigationController navi)
	{
		this.friendUser = friendRequest.User;
		this.friendRequest = friendRequest;
		this.navigation = navi;
		FriendAvatarItem.FriendStatus status = FriendAvatarItem.FriendStatus.Others;
		if (friendRequest.IsForReal)
		{
			status = ((!this.friendRequest.IsSent) ? FriendAvatarItem.FriendStatus.FriendRequestReceived : FriendAvatarItem.FriendStatus.FriendRequestSent);
		}
		else
		{
			status = ((!this.friendRequest.IsSent) ? FriendAvatarItem.FriendStatus.TugutomoRequestReceived : FriendAvatarItem.FriendStatus.TugutomoRequestSent);
		}
		this.SwitchingView(status);
	}

	/// <summary>
	/// The bookmark category maps to Bookmark, game maps to Tugutomo, and real and relation map to
	/// Friend. Any other category stays Others, which matches no button case.
	/// </summary>
	public void ReceiveFriendSettings(FriendModel friend, bool isBlock, NavigationController navi)
	{
		this.friendModel = friend;
		this.friendUser = friend.User;
		this.navigation = navi;
		FriendAvatarItem.FriendStatus status = FriendAvatarItem.FriendStatus.Others;
		switch (friend.Category)
		{
		case FriendCategory.bookmark:
			status = FriendAvatarItem.FriendStatus.Bookmark;
			break;
		case FriendCategory.game:
			status = FriendAvatarItem.FriendStatus.Tugutomo;
			break;
		case FriendCategory.real:
		case FriendCategory.relation:
			status = FriendAvatarItem.FriendStatus.Friend;
			break;
		}
		// Blocking overrides whatever the category chose.
		if (isBlock)
		{
			status = FriendAvatarItem.FriendStatus.Block;
		}
		this.SwitchingView(status);
	}

	/// <summary>
	/// Fills the shared display first and then sets the buttons for the given status.
	/// </summary>
	private void SwitchingView(FriendAvatarItem.FriendStatus status)
	{
		AvatarManager.Avatars.GenerateNGUIControl(this.friendUser.HeadAvatar, this.thumbnailObj, null);
		// The rank label is written only when a rank exists; otherwise it keeps its current text.
		if (this.friendUser.MstRank != null)
		{
			this.familyRankLabel.text = MstRankDecorator.RankText(this.friendUser.MstRank, false);
		}
		this.userNameLabel.text = UserDecorator.FamilyName(this.friendUser);
		// Seconds since the user's last access, turned into approximate elapsed-time text.
		int seconds = GameTimeHelper.SubtractSeconds(GameTime.Now, this.friendUser.LastAccessedAt);
		this.lastAccessedAtLabel.text = GameTimeHelper.GetAboutTimeText(seconds);
		this.childIconObject.SetActive(this.isExistChildAndFriend(status));
		// Removes a button left from an earlier setup, so a reused row shows it only when the new
		// status adds one.
		Util.DeleteAllChildren(this.exchangedAvatarListButtonPos.transform);
		// Outside home the whole button area is hidden. Only the exchanged-avatar button for
		// Friend and Tugutomo and goToOtherButton for real-friend requests are handled here.
		if (!SceneContext.IsHome)
		{
			this.buttonContents.SetActive(false);
			switch (status)
			{
			case FriendAvatarItem.FriendStatus.Friend:
			case FriendAvatarItem.FriendStatus.Tugutomo:
				this.ShowExchangedAvatarListButton();
				break;
			case FriendAvatarItem.FriendStatus.FriendRequestSent:
			case FriendAvatarItem.FriendStatus.FriendRequestReceived:
				this.goToOtherButton.gameObject.SetActive(false);
				break;
			}
		}
		else
		{
			this.buttonContents.SetActive(true);
			// All seven buttons are hidden first, so only the ones the matching case turns on
			// remain.
			this.deleteButton.gameObject.SetActive(false);
			this.offerButton.gameObject.SetActive(false);
			this.acceptButton.gameObject.SetActive(false);
			this.acceptRealButton.gameObject.SetActive(false);
			this.cancelButton.gameObject.SetActive(false);
			this.cancelBlockButton.gameObject.SetActive(false);
			this.goToOtherButton.gameObject.SetActive(false);
			switch (status)
			{
			case FriendAvatarItem.FriendStatus.Friend:
			case FriendAvatarItem.FriendStatus.Tugutomo:
				this.deleteButton.gameObject.SetActive(true);
				this.goToOtherButton.gameObject.SetActive(true);
				this.ShowExchangedAvatarListButton();
				break;
			case FriendAvatarItem.FriendStatus.Bookmark:
				this.deleteButton.gameObject.SetActive(true);
				this.goToOtherButton.gameObject.SetActive(true);
				break;
			case FriendAvatarItem.FriendStatus.TugutomoRequestSent:
				this.cancelButton.gameObject.SetActive(true);
				this.goToOtherButton.gameObject.SetActive(true);
				break;
			// A sent real-friend request gets only cancel, with no goToOther button.
			case FriendAvatarItem.FriendStatus.FriendRequestSent:
				this.cancelButton.gameObject.SetActive(true);
				break;
			case FriendAvatarItem.FriendStatus.FriendRequestReceived:
				this.acceptRealButton.gameObject.SetActive(true);
				break;
			case FriendAvatarItem.FriendStatus.Relative:
				this.offerButton.gameObject.SetActive(true);
				this.goToOtherButton.gameObject.SetActive(true);
				break;
			case FriendAvatarItem.FriendStatus.TugutomoRequestReceived:
				this.acceptButton.gameObject.SetActive(true);
				this.goToOtherButton.gameObject.SetActive(true);
				break;
			// Block shows only cancel-block; Others matches no case and leaves every button
			// hidden.
			case FriendAvatarItem.FriendStatus.Block:
				this.cancelBlockButton.gameObject.SetActive(true);
				break;
			}
		}
	}

	public void OnGotoOtherButton()
	{
		if (this.onGotoOther != null)
		{
			this.onGotoOther(this.friendUser.Id);
		}
	}

	/// <summary>
	/// onDelete fires only from the confirmation window's OK and passes friendModel.
	/// </summary>
	public void OnDeleteButton()
	{
		string text = Localization.Format("FriendList.ConfirmDelete", new object[0]);
		CommonIconConfirmWindow commonIconConfirmWindow = CommonIconConfirmWindow.Generate("DustBoxIcon", new Rect(0f, 0f, 140f, 140f), text, null, null);
		commonIconConfirmWindow.onOK = delegate(ConfirmWindow dialog)
		{
			if (this.onDelete != null)
			{
				this.onDelete(this.friendUser, this.friendModel);
			}
		};
	}

	public void OnOfferButton()
	{
		if (this.onOffer != null)
		{
			// Always offers with the game category.
			this.onOffer(this.friendUser, FriendCategory.game);
		}
	}

	/// <summary>
	/// onAccept fires only after OK in the confirmation window.
	/// </summary>
	public void OnAcceptButton()
	{
		string text = Localization.Format("FriendList.ConfirmAccept", new object[0]);
		CommonIconConfirmWindow commonIconConfirmWindow = CommonIconConfirmWindow.Generate("FriendDemandAcceptIcon", new Rect(0f, 0f, 140f, 140f), text, null, null);
		commonIconConfirmWindow.onOK = delegate(ConfirmWindow dialog)
		{
			if (this.onAccept != null)
			{
				this.onAccept(this.friendUser, this.friendRequest);
			}
		};
	}

	/// <summary>
	/// Cancels without confirmation.
	/// </summary>
	public void OnCancelButton()
	{
		if (this.onCancel != null)
		{
			this.onCancel(this.friendUser, this.friendRequest);
		}
	}

	public void OnCancelBlockButton()
	{
		if (this.onCancelBlock != null)
		{
			this.onCancelBlock(this.friendUser, this.friendModel);
		}
	}

	/// <summary>
	/// Reached only for Friend and Tugutomo, which only ReceiveFriendSettings produces, so
	/// friendModel is set for the new button.
	/// </summary>
	private void ShowExchangedAvatarListButton()
	{
		Util.DeleteAllChildren(this.exchangedAvatarListButtonPos.transform);
		ExchangedAvatarListButton exchangedAvatarListButton = this.exchangedAvatarListButtonPrefab.InstantiateTo<ExchangedAvatarListButton>(this.exchangedAvatarListButtonPos.transform);
		exchangedAvatarListButton.Initialize(this.friendModel, this.navigation);
	}

	/// <summary>
	/// True only for Friend or Tugutomo when ExistChild is true, ExistTutor is false and Praisable
	/// is true. For example, a Friend with a child and a tutor gets false.
	/// </summary>
	private bool isExistChildAndFriend(FriendAvatarItem.FriendStatus status)
	{
		switch (status)
		{
		case FriendAvatarItem.FriendStatus.Friend:
		case FriendAvatarItem.FriendStatus.Tugutomo:
			if (!this.friendUser.SubStatus.ExistChild)
			{
				return false;
			}
			if (this.friendUser.SubStatus.ExistTutor)
			{
				return false;
			}
			if (!this.friendUser.SubStatus.Praisable)
			{
				return false;
			}
			return true;
		default:
			return false;
		}
	}
}

/*
 * A two-avatar confirmation window for proposal-related actions. Initialize stores and loads the
 * player's avatar and the target avatar, and it must run before any Set*View method because those
 * read targetAvatar. Each Set*View method fills the message and button captions through UpdateView
 * and toggles its own icon. The buttons call onOK, onCancel or onDetail, passing myAvatar to the
 * first two, and close the window unless location matching has turned that off. SetCancelView
 * rebuilds the window so that one button, wearing the cancel button's content, remains, and adds a
 * label showing the remaining wait time.
 */
using System;
using UnityEngine;

public class ProposeApproachWindow : WindowUI
{
	[SerializeField]
	private UILabel descriptionLabel;

	[SerializeField]
	private UIButton okButton;

	[SerializeField]
	private UIButton cancelButton;

	[SerializeField]
	private UILabel okButtonLabel;

	[SerializeField]
	private UILabel cancelButtonLabel;

	[SerializeField]
	private UILabel subMessageLabel;

	[SerializeField]
	private UIAvatarView avatarView;

	[SerializeField]
	private GameObject heartSprite;

	[SerializeField]
	private GameObject familyHeadIcon;

	[SerializeField]
	private GameObject retryIcon;

	[SerializeField]
	private UIAvatarView partnerAvatarView;

	[SerializeField]
	private GameObject agonyIcon;

	[SerializeField]
	private GameObject descriptionOption;

	[SerializeField]
	private UIGrid discriptionContents;

	[SerializeField]
	private GameObject closeButton;

	[SerializeField]
	private Prefab waitTimeLabelPrefab;

	[SerializeField]
	private Prefab locationProposeWaitPrefab;

	[SerializeField]
	private GameObject detailButton;

	private Transform otherThumbnail;

	/// <summary>
	/// When true, the click handlers still run their callbacks but leave the window open. Only
	/// SetLocationMatchingView sets it.
	/// </summary>
	private bool disableClickWithClose;

	private AvatarModel myAvatar;

	private AvatarModel targetAvatar;

	public Action<AvatarModel> onOK;

	public Action<AvatarModel> onCancel;

	public Action onDetail;

	public UILabel DescriptionLabel
	{
		get
		{
			return descriptionLabel;
		}
	}

	public void Initialize(AvatarModel my, AvatarModel target)
	{
		myAvatar = my;
		targetAvatar = target;
		avatarView.Load(myAvatar, null);
		avatarView.Flip = true;
		partnerAvatarView.Load(targetAvatar, null);
		// The family-head marker reflects only the player's avatar, not the partner.
		familyHeadIcon.SetActive(myAvatar.IsHead);
	}

	public void SetProposeView()
	{
		UpdateView(Localization.Get("ProposeApproachWindow.Propose.Message"), Localization.Get("ProposeApproachWindow.Propose.OK"), Localization.Get("ProposeApproachWindow.Propose.Cancel"), Localization.Format("ProposeApproachWindow.Propose.SubMessage", targetAvatar.name));
	}

	public void SetArrangeView()
	{
		UpdateView(Localization.Get("ProposeApproachWindow.Arrange.Message"), Localization.Get("ProposeApproachWindow.Arrange.OK"), Localization.Get("ProposeApproachWindow.Arrange.Cancel"), Localization.Format("ProposeApproachWindow.Arrange.SubMessage", targetAvatar.name));
	}

	public void SetLocationMatchingView()
	{
		// Both flags keep the window open: disableHalftoneClose is the base-class flag, and
		// disableClickWithClose stops the button handlers from closing it, so the caller decides
		// when the window goes away.
		disableHalftoneClose = true;
		disableClickWithClose = true;
		// No sub-message is passed, so UpdateView hides subMessageLabel when one exists.
		UpdateView(Localization.Get("ProposeApproachWindow.LocationMatching.Message"), Localization.Get("ProposeApproachWindow.LocationMatching.OK"), Localization.Get("ProposeApproachWindow.LocationMatching.Cancel"));
		heartSprite.SetActive(false);
	}

	public void SwitchLocationMatchingWait()
	{
		// Both buttons are disabled while waiting, so the user cannot act again. The waiting
		// widget is created under descriptionOption.
		okButton.isEnabled = false;
		cancelButton.isEnabled = false;
		descriptionOption.SetActive(true);
		Util.InstantiateTo<LocationProposeWait>(descriptionOption, locationProposeWaitPrefab);
		// Setting the flag and also calling Reposition lays out the newly added widget in the grid
		// straight away.
		discriptionContents.repositionNow = true;
		discriptionContents.Reposition();
	}

	public void SetAgonyView()
	{
		UpdateView(Localization.Get("ProposeApproachWindow.Agony.Message"), Localization.Get("ProposeApproachWindow.Agony.OK"), Localization.Get("ProposeApproachWindow.Agony.Cancel"));
		agonyIcon.SetActive(true);
	}

	public void SetRetryView()
	{
		UpdateView(Localization.Get("ProposeApproachWindow.Retry.Message"), Localization.Get("ProposeApproachWindow.Retry.OK"), Localization.Get("ProposeApproachWindow.Retry.Cancel"));
		retryIcon.SetActive(true);
	}

	public void SetCancelView(ProposalModel proposal)
	{
		// The order matters. The OK button's children are deleted, then the cancel button's
		// children move under it, then okButtonLabel is pointed at the moved cancel label, so
		// UpdateView writes the OK caption into that label.
		Util.DeleteAllChildren(okButton.transform);
		Util.ChangeParentAllChildren(cancelButton.transform, okButton.transform);
		okButtonLabel = cancelButtonLabel;
		// No cancel caption is given, so UpdateView hides the cancel button and only the rebuilt
		// OK button remains.
		UpdateView(Localization.Format("ProposeApproachWindow.Cancel.Message", proposal.approachString), Localization.Format("ProposeApproachWindow.Cancel.OK", proposal.approachString));
		SetClose();
		detailButton.SetActive(true);
		descriptionOption.SetActive(true);
		ProposeWaitTimeLabel proposeWaitTimeLabel = Util.InstantiateTo<ProposeWaitTimeLabel>(descriptionOption, waitTimeLabelPrefab);
		// The remaining time is worked out once here from invalidateAt and does not tick down.
		proposeWaitTimeLabel.Initialize(proposal.invalidateAt);
		discriptionContents.repositionNow = true;
		disableBackButton = false;
	}

	public void DetailButtonSetActive(bool active)
	{
		detailButton.SetActive(active);
	}

	private void SetClose()
	{
		closeButton.SetActive(true);
	}

	/// <summary>
	/// A null or empty cancelString hides the cancel button, and nothing here shows it again.
	/// subMessageLabel may be unassigned, so both branches check it for null before use. With no
	/// sub-message it is hidden.
	/// </summary>
	private void UpdateView(string message, string okString, string cancelString = null, string subMessage = null)
	{
		descriptionLabel.text = message;
		okButtonLabel.text = okString;
		if (!string.IsNullOrEmpty(cancelString))
		{
			cancelButtonLabel.text = cancelString;
		}
		else
		{
			cancelButton.gameObject.SetActive(false);
		}
		if (!string.IsNullOrEmpty(subMessage) && !(subMessageLabel == null))
		{
			subMessageLabel.text = subMessage;
			subMessageLabel.gameObject.SetActive(true);
		}
		else if (subMessageLabel != null)
		{
			subMessageLabel.gameObject.SetActive(false);
		}
	}

	public void OnOKButtonClicked()
	{
		// Closing happens before the callback, so onOK runs after Close has been requested.
		if (!disableClickWithClose)
		{
			Close();
		}
		if (onOK != null)
		{
			onOK(myAvatar);
		}
	}

	public void OnCancelButtonClicked()
	{
		if (!disableClickWithClose)
		{
			Close();
		}
		if (onCancel != null)
		{
			onCancel(myAvatar);
		}
	}

	public void OnDetailButtonClicked()
	{
		if (!disableClickWithClose)
		{
			Close();
		}
		if (onDetail != null)
		{
			onDetail();
		}
	}
}

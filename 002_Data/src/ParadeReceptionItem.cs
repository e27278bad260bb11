/*
 * One row of the reception candidate list, showing a member's avatar, name, aptitude mark and
 * friend label and reporting taps through the select and detail callbacks. Initialize can run
 * again on the same row with another member. The avatar panel is built on the first call only.
 * Each call rebinds the fields, clears the highlight and shows a loading icon until the member's
 * avatar promise resolves, after which InitializeAvatar fills the widgets.
 */
using System;
using UniRx;
using UnityEngine;

// productionCode

/// <summary>
/// レセプション画面のアイテム
/// </summary>
public class ParadeReceptionItem : MonoBehaviour
{
	ParadeMemberModel			member;
	EvtParadeReception.AptitudeGrade grade;

	LoadingIcon				loadingIcon;
	AvatarPanel				avatarPanel;

	[SerializeField]
	UnityEngine.Transform	avatarPanelRoot;

	[SerializeField]
	Prefab					avatarPanelPrefab;
	[SerializeField]
	UIAvatarNameView		nameView;

	[SerializeField]
	ParadeUserOverlayLabel	friendLabel;

	[SerializeField]
	GameObject				selection;
	[SerializeField]
	UILabel					fulfillmentLabel;
	[SerializeField]
	UnityEngine.Transform	loadingIconRoot;

	Action<ParadeReceptionItem>	onSelectAvatar;
	Action<ParadeReceptionItem>	onDetailAvatar;

	public ParadeMemberModel Member { get { return member; } }

	// 初期化
	public void Initialize(ParadeMemberModel member, EvtParadeReception.AptitudeGrade grade, Action<ParadeReceptionItem> onSelectAvatar, Action<ParadeReceptionItem> onDetailAvatar)
	{
		this.member				= member;
		this.grade				= grade;
		this.onSelectAvatar		= onSelectAvatar;
		this.onDetailAvatar		= onDetailAvatar;

		// Butlers are rejected with an exception; the window filters them out before building
		// rows.
		if ( member.IsButler)
		{
			throw new Exception("Butler can not be assign to reception.");
		}

		// Built once and reused on later calls, with the ob icon option set at creation.
		if (avatarPanel == null)
		{
			avatarPanel				= avatarPanelPrefab.InstantiateTo<AvatarPanel>(avatarPanelRoot);
			AvatarPanel.IconOption option = AvatarPanel.IconOption.None;
			option.ob = true;
			avatarPanel.Option		= option;
		}

		SetActiveAvatar(false);

		member.Avatar
			.Done((m) =>
			{	
				SetActiveAvatar(true);
				InitializeAvatar(m);
			}).AddTo(this);
		// The highlight starts cleared; the window turns it on again after binding if this is the
		// selected member.
		Selection				= false;
	}

	// アバター表示切り替え
	void SetActiveAvatar(bool active)
	{
		// ローディング
		if (!active && loadingIcon == null)
		{
			loadingIcon = LoadingIcon.InstantiateTo(loadingIconRoot, false, LoadingIcon.Type.Default);
		}
		else if (active && loadingIcon != null)
		{
			loadingIcon.Destroy();
		}

		avatarPanel.gameObject.SetActive(active);
		nameView.SetActive(active);
		fulfillmentLabel.gameObject.SetActive(active);
		// The friend label is shown along with the rest here; InitializeAvatar then hides it again
		// unless the member has a foreign user name.
		friendLabel.IsActive = active;
	}

	// アバター表示初期化
	void InitializeAvatar(AvatarModel avatar)
	{
		// アバターの表示
		avatarPanel.Initialize(avatar, null, false, EvtParadeReceptionDecorator.ReceptionAnimation(grade, Member));
		nameView.Initialize(avatar);

		// 適合度
		fulfillmentLabel.text	= EvtParadeReceptionDecorator.AptitudeMark(grade);

		// フレンドラベルの表示
		if (member.HasForeignUserName)
		{
			friendLabel.IsActive = true;
			friendLabel.SetNGUIAvatar(avatarPanel.Control);
			friendLabel.UserName = member.ForeignUserName;
		}
		else
		{
			friendLabel.IsActive = false;
		}
	}

	public bool Selection
	{
		get
		{
			return selection.activeSelf;
		}

		set
		{
			selection.SetActive(value);
		}
	}

	// 選択
	public void OnSelect()
	{
		onSelectAvatar(this);
	}

	// 詳細
	public void OnDetailButtonClick()
	{
		onDetailAvatar(this);
	}
}

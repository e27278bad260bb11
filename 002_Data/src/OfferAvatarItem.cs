/*
 * Shows one proposal card on the offer screen and reports its button presses to the owner.
 * Initialize stores the proposal, the friend models and the navigation controller, then picks a
 * path. The normal path shows the sending avatar (fromAvatar), its owner's family name and rank,
 * age, sex, head mark and friend relation. The tutorial path ignores the proposal, shows a fixed
 * avatar, disables every button except accept and points an indicator at accept. Each button
 * handler raises its matching delegate with the stored proposal.
 */
using System;
using UnityEngine;

/// <summary>
/// お迎え画面のアイテム
/// </summary>
public class OfferAvatarItem : MonoBehaviour
{
	#region Inspector Defines

	[SerializeField] UIAvatarView avatarView;
	[SerializeField] UILabel familyRankLabel;
	[SerializeField] UILabel userNameLabel;
	[SerializeField] UILabel avatarNameLabel;
	[SerializeField] UILabel ageLabel;
	[SerializeField] GameObject maleIcon;
	[SerializeField] GameObject femaleIcon;
	[SerializeField] GameObject headIcon;
	[SerializeField] GameObject doubleFriendObj;
	[SerializeField] GameObject friendObj;
	[SerializeField] UILabel friendLabel;
	[SerializeField] GameObject OfferButtons;
	[SerializeField] GameObject AgonyButtons;
	[SerializeField] UIButton AcceptButton;
	[SerializeField] UIButton RefuseButton;
	[SerializeField] UIButton AvatarDetailButton;
	[SerializeField] UIButton BlockButton;

	[SerializeField] GameObject exchangedAvatarListButtonPos;
	[SerializeField] Prefab exchangedAvatarListButtonPrefab;

	#endregion

	#region Private Members

	/// <summary>
	/// The proposal is handed back unchanged through every button delegate.
	/// </summary>
	private ProposalModel proposal;
	/// <summary>
	/// Either friend model may be null, which means there is no relation of that kind.
	/// </summary>
	private FriendModel realFriend;
	private FriendModel gameFriend;

	private NavigationController navigation;

	#endregion

	#region Event & Delegates

	public Action<ProposalModel> onDetail;
	public Action<ProposalModel> onAccept;
	public Action<ProposalModel> onReject;
	public Action<ProposalModel> onBlock;

	#endregion

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="proposalModel">プロポーザル情報</param>
	/// <param name="realFriendModel">リアルお友達情報</param>
	/// <param name="gameFriendModel">ゲームお友達情報</param>
	/// <param name="navigation">ナビゲーション</param>
	public void Initialize(ProposalModel proposalModel, FriendModel realFriendModel, FriendModel gameFriendModel, NavigationController navigation)
	{
		proposal = proposalModel;
		realFriend = realFriendModel;
		gameFriend = gameFriendModel;
		this.navigation = navigation;

		if (SingletonBehaviour<TutorialManager>.Instance.InTutorial)
			SetupForTutorial();
		else
			Setup();
	}

	private void Setup()
	{
		// 送付されてきたAvatarはfromAvatar
		var avatarModel = proposal.fromAvatar;

		// The "-" placeholders stay when the avatar has no user or the profile has no rank.
		userNameLabel.text = "-";
		familyRankLabel.text = "-";

		if (avatarModel.user != null)
		{
			var userProfile = avatarModel.UserProfile;
			userNameLabel.text = UserDecorator.FamilyName(userProfile);
			var mstRank = userProfile.MstRank;
			if (mstRank != null)
				familyRankLabel.text = MstRankDecorator.RankText(mstRank);
		}

		avatarNameLabel.text = avatarModel.name;
		ageLabel.text = avatarModel.AgeText(true);

		maleIcon.SetActive(avatarModel.IsMale);
		femaleIcon.SetActive(avatarModel.IsFemale);

		avatarView.Load(avatarModel);

		headIcon.SetActive(avatarModel.IsHead);

		// The Hesitant state shows the agony buttons in place of the offer buttons. Every other
		// state shows the offer buttons.
		var isHesitant = proposal.state == ProposalModel.State.Hesitant;
		OfferButtons.SetActive(!isHesitant);
		AgonyButtons.SetActive(isHesitant);

		ShowRelation(realFriend != null, gameFriend != null);

		// The real friend is used when both exist. With neither, no exchanged-avatar button is
		// created.
		var friend = realFriend ?? gameFriend;

		// [トラブルメーカー] やってみたい人いる?系の動作要件 ※FriendModelがnullの場合は表示しない
		if (friend != null)
			ShowExchangedvatarListButton(friend, navigation);
	}

	/// <summary>
	/// フレンド表示
	/// </summary>
	/// <param name="isRealFriend">リアルフレンド？</param>
	/// <param name="isGameFriend">ゲームフレンド？</param>
	private void ShowRelation(bool isRealFriend, bool isGameFriend)
	{
		// Four cases. Both relations show the double mark. Only one relation shows the single mark
		// with the Real or Game label. No relation hides both marks.
		if (isRealFriend == true && isGameFriend == true)
		{
			doubleFriendObj.SetActive(true);
			friendObj.SetActive(false);
		}
		else if (isRealFriend == true)
		{
			doubleFriendObj.SetActive(false);
			friendObj.SetActive(true);
			friendLabel.text = Localization.Get("Friend.Real");
		}
		else if (isGameFriend == true)
		{
			doubleFriendObj.SetActive(false);
			friendObj.SetActive(true);
			friendLabel.text = Localization.Get("Friend.Game");
		}
		else
		{
			doubleFriendObj.SetActive(false);
			friendObj.SetActive(false);
		}
	}

	/// <summary>
	/// [トラブルメーカー] やってみたい人いる?系の動作要件
	/// </summary>
	/// <param name="friend">フレンド情報</param>
	/// <param name="navigation">ナビゲーション</param>
	private void ShowExchangedvatarListButton(FriendModel friend, NavigationController navigation)
	{
		// Old children are cleared first, so a reused item never holds two buttons.
		Util.DeleteAllChildren(exchangedAvatarListButtonPos.transform);
		ExchangedAvatarListButton instance = exchangedAvatarListButtonPrefab.InstantiateTo<ExchangedAvatarListButton>(exchangedAvatarListButtonPos.transform);
		instance.Initialize(friend, navigation);
	}

	private void SetupForTutorial()
	{
		// The tutorial card always uses this fixed avatar and its localized user name and rank,
		// not the proposal.
		var avatarModel = DummyAvatarModelFactory.Wataru();

		userNameLabel.text = Localization.Get("OfferAvatarItem.TutorialAvatar.UserName");
		familyRankLabel.text = Localization.Get("OfferAvatarItem.TutorialAvatar.FamilyRank");

		avatarNameLabel.text = avatarModel.name;

		// Sex, the head mark and the friend marks are set to fixed values instead of being read
		// from the model.
		maleIcon.SetActive(true);
		femaleIcon.SetActive(false);

		// The age comes from the model's fixedAge through a tutorial-specific format.
		ageLabel.text = Localization.Format("OfferAvatarItem.TutorialAvatar.Age", avatarModel.fixedAge);

		OfferButtons.SetActive(true);
		AgonyButtons.SetActive(false);

		avatarView.Load(avatarModel);

		// Refuse, detail and block are disabled, so accept is the only button the tutorial leaves
		// active.
		RefuseButton.isEnabled = false;
		AvatarDetailButton.isEnabled = false;

		headIcon.SetActive(true);
		doubleFriendObj.SetActive(false);
		friendObj.SetActive(false);
		BlockButton.isEnabled = false;

		Tutorial.IndicatorFactory.GenerateForUI(AcceptButton.gameObject, new Vector2(0, -30), Indicator.Direction.Up, true, Indicator.LabelType.Tap);
	}

	/// <summary>
	/// These handlers do nothing when their delegate is not set.
	/// </summary>
	public void OnDetailButton()
	{
		if (onDetail != null)
			onDetail(proposal);
	}

	public void OnAcceptButton()
	{
		if (onAccept != null)
			onAccept(proposal);
	}

	public void OnRefuseButton()
	{
		if (onReject != null)
			onReject(proposal);
	}

	public void OnBlockButton()
	{
		if (onBlock != null)
			onBlock(proposal);
	}
}

/*
 * Shows one row of the business ranking. Initialize stores the ranking entry and the category and
 * fills the row at once: avatar, rank number, family name, points, level, medal and rank icon. The
 * row marks whether it belongs to the current user and shows the sprite for the active point type.
 * Its button visits the ranked user.
 */
using UnityEngine;

public class BusinessRankingListItem : MonoBehaviour
{
	[SerializeField] private AvatarIconView iconView;
	[SerializeField] private UILabel userNameLabel;
	[SerializeField] private UILabel pointLabel;
	[SerializeField] private UILabel levelLabel;
	[SerializeField] private UISprite medalSprite;
	[SerializeField] private RankIcon rankIcon;
	[SerializeField] private UILabel rankingNumberLabel;
	[SerializeField] private UIButton gotoOtherButton;
	[SerializeField] private GameObject myRankingBg;
	[SerializeField] private GameObject otherRankingBg;
	[SerializeField] private GameObject businessPointSprite;
	[SerializeField] private GameObject supportPointSprite;
	private BusinessRankingModel model;
	private BusinessRankingView.Category category;

	public void Initialize(BusinessRankingModel model, BusinessRankingView.Category category)
	{
		this.model = model;
		this.category = category;
		UpdateView();
	}

	private void UpdateView()
	{
		iconView.Model = model.UserProfile.HeadAvatar;
		rankingNumberLabel.text = model.rankNum.ToString();
		userNameLabel.text = UserDecorator.FamilyName(model.UserProfile);
		pointLabel.text = model.point.ToString();
		levelLabel.text = model.UserProfile.Level.ToString();
		medalSprite.spriteName = RankingModel.MedalSpriteName(model.rankNum);
		rankIcon.Initialize(model.UserProfile.MstRank);
		// The own row is found by comparing the profile id with the logged-in user's id. It gets
		// the "my" background, and its visit button is disabled.
		var isMy = model.UserProfile.Id == Game.User.Id;
		myRankingBg.SetActive(isMy);
		otherRankingBg.SetActive(!isMy);
		gotoOtherButton.isEnabled = !isMy;

		SwitchIcon(category);
	}

	private void SwitchIcon(BusinessRankingView.Category c)
	{
		// Any category other than these two leaves both sprites as they were.
		switch (c)
		{
			case BusinessRankingView.Category.BusinessPoint:
				businessPointSprite.SetActive(true);
				supportPointSprite.SetActive(false);
				break;

			case BusinessRankingView.Category.SupportPoint:
				businessPointSprite.SetActive(false);
				supportPointSprite.SetActive(true);
				break;
		}
	}

	public void OnGotoOtherButton()
	{
		// The visit uses the player's family head avatar and the ranked user's id.
		IngameController.Instance.VisitStranger(Game.User.Avatars.FamilyHead, model.UserProfile.Id);
	}
}

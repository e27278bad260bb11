/*
 * Fills one ranking row from a RankingModel: the avatar icon, rank number, family name,
 * popularity, level, medal, rank icon and a movement arrow. The current user's own row gets a
 * highlight background and its visit button is disabled. Other rows keep the model so the visit
 * button can take the player to that user.
 */
using UnityEngine;
using Model;

public class RankingListItem : MonoBehaviour
{
	[SerializeField]
	private AvatarIconView iconView;

	[SerializeField]
	private UILabel rankingNumberLabel;

	[SerializeField]
	private UILabel userNameLabel;

	[SerializeField]
	private UILabel popularLabel;

	[SerializeField]
	private UILabel levelLabel;

	[SerializeField]
	private UISprite stateSprite;

	[SerializeField]
	private UISprite medalSprite;

	[SerializeField]
	private RankIcon rankIcon;

	[SerializeField]
	private GameObject myRankingBg;

	[SerializeField]
	private UIButton gotoOtherButton;

	private RankingModel model;

	private static readonly string UpperSprite = "RankingArrow0";
	private static readonly string SameSprite = "RankingArrow2";
	private static readonly string LowerSprite = "RankingArrow1";

	public void Initialize(RankingModel model)
	{
		this.model = model;

		iconView.Model = model.HeadAvatar;
		rankingNumberLabel.text = model.Number.ToString();
		userNameLabel.text = UserDecorator.FamilyName(model.Nickname);
		popularLabel.text = model.Popularity.ToString();
		levelLabel.text = model.Level.ToString();

		// The medal sprite name comes from RankingModel for the given rank number.
		SetMedalSprite(model.Number);
		SetStateSprite(model.Situation);

		var mstRankList = Game.Mst.Ranks.FetchById(model.MstRankId);
		rankIcon.Initialize(mstRankList);

		// A row counts as the player's own when its user id matches the logged-in user's id.
		var isMine = model.UserId == Game.User.Id;
		myRankingBg.SetActive(isMine);

		gotoOtherButton.isEnabled = !isMine;
	}

	private void SetMedalSprite(int rankingNumber)
	{
		medalSprite.spriteName = RankingModel.MedalSpriteName(rankingNumber);
	}

	private void SetStateSprite(RankingModel.Situations situation)
	{
		// Re-enabled first so a reused row that was last set to None shows its arrow again; only
		// None hides it.
		stateSprite.enabled = true;
		switch (situation) {
		case RankingModel.Situations.Upper:
			stateSprite.spriteName = UpperSprite;
			break;
		case RankingModel.Situations.Same:
			stateSprite.spriteName = SameSprite;
			break;
		case RankingModel.Situations.Lower:
			stateSprite.spriteName = LowerSprite;
			break;
		case RankingModel.Situations.None:
			stateSprite.enabled = false;
            break;
		}
	}

	public void OnGotoOtherButton()
	{
		// The visit is made with the current user's family head avatar to the user shown in this
		// row.
		AvatarModel avatarModel = Game.User.Avatars.FamilyHead;
		IngameController.Instance.VisitStranger(avatarModel,model.UserId);
	}
}

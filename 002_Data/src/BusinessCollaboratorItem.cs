/*
 * Fills one ranking row with a user's name, level, avatar icon, count, rank number and rank badge,
 * and wires its button to visit that user through the in-game controller.
 */
using UnityEngine;

public class BusinessCollaboratorItem : MonoBehaviour
{
	[SerializeField] private AvatarIconView iconView;
	[SerializeField] private UILabel rankingNumberLabel;
	[SerializeField] private UILabel userNameLabel;
	[SerializeField] private UILabel levelLabel;
	[SerializeField] private UILabel countLabel;
	[SerializeField] private RankIcon rankIcon;
	[SerializeField] private UIButton gotoOtherButton;

	public void Initialize(int ranking, int count, UserProfileModel userProfile)
	{
		userNameLabel.text = UserDecorator.FamilyName(userProfile);
		levelLabel.text = userProfile.Level.ToString();
		iconView.Model = userProfile.HeadAvatar;
		countLabel.text = count.ToString();
		rankingNumberLabel.text = ranking.ToString();
		rankIcon.Initialize(userProfile.MstRank);
		// Clearing first keeps a reused row from also firing visits for users it showed earlier.
		gotoOtherButton.onClick.Clear();
		gotoOtherButton.onClick.Add(new EventDelegate(VisitTo(userProfile.Id)));
	}

	private EventDelegate.Callback VisitTo(int id)
	{
		return () => {
			IngameController.Instance.VisitFriend(AvatarManager.Instance.FamilyHead, id);
		};
	}
}

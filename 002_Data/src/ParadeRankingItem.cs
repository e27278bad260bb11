/*
 * One row of a parade ranking list. Initialize only stores the record and category, and the row is
 * drawn in Start, so Initialize must run before Unity's first Start call, as it does when called
 * right after instantiation.
 */
using UnityEngine;

public class ParadeRankingItem : MonoBehaviour
{
	[SerializeField] AvatarIconView iconView;
	[SerializeField] RankIcon rankIcon;
	[SerializeField] UILabel playerName;
	[SerializeField] UILabel playerLavel;
	[SerializeField] UIButton gotoOtherButton;
	[SerializeField] UILabel rankingNumber;
	[SerializeField] UISprite medalSprite;
	[SerializeField] GameObject normalItemBg;
	[SerializeField] GameObject selfItemBg;
	[SerializeField] GameObject rankingPoint;
	[SerializeField] UILabel rankingPointLabel;
	[SerializeField] GameObject averageTime;
	[SerializeField] UILabel averageTimeLabel;
	[SerializeField] UILabel paradeCount;

	public enum Category
	{
		Point,
		AverageTime
	}

	public ParadeRankingRecordModel Model { get; private set; }

	private Category category;

	public void Initialize(ParadeRankingRecordModel rankingModel, Category category)
	{
		Model = rankingModel;
		this.category = category;
	}

	public void OnGoToOtherButton()
	{
		// Visits the listed player's place using the user's family-head avatar.
		IngameController.Instance.VisitStranger(Game.User.Avatars.FamilyHead, Model.Player.Id);
	}

	private void Start()
	{
		UpdateView();
	}

	private void UpdateView()
	{
		iconView.Model = Model.Player.HeadAvatar;
		rankIcon.Initialize (Model.Player.MstRank);
		playerName.text = Model.Player.Nickname;
		playerLavel.text = Model.Player.Level.ToString();

		// Point rows show the total points; every other category shows the average time and the
		// parade count.
		if (category == Category.Point)
		{
			rankingPoint.SetActive(true);
			rankingPointLabel.text = Model.TotalPoint.ToString();
		}
		else
		{
			averageTime.SetActive(true);
			averageTimeLabel.text = GameTimeHelper.GetHHMMSSTimeText(Model.AverageTime);

			// Players below the event's minimum parade count for average ranking get their count
			// wrapped in color markup, with the label tinted white so the markup color shows as
			// written; e.g. a minimum of 10 and a count of 7 is marked.
			if (EvtParade.Current.minimumAverageRankingCount > Model.TotalCount)
			{
				paradeCount.color = Color.white;
				paradeCount.text = string.Format ("[FF0000]{0}[-]", Localization.Format ("ParadeRanking.ParadeCount", Model.TotalCount));
			}
			else
			{
				paradeCount.text = Localization.Format ("ParadeRanking.ParadeCount", Model.TotalCount);
			}
		}

		rankingNumber.text = Model.RankNum.ToString();
		medalSprite.spriteName = RankingModel.MedalSpriteName(Model.RankNum);

		// The user's own row gets the self background, and its visit button is disabled.
		bool isMe = (Model.Player.Id == Game.User.Id);
		normalItemBg.SetActive(!isMe);
		selfItemBg.SetActive(isMe);
		gotoOtherButton.isEnabled = !isMe;
	}
}

/*
 * Fills one ranking row for a user. Initialize sets the head avatar icon, family name, level and
 * rank icon, and a button that calls VisitStranger with that user's id. Separate setters fill the
 * rank number with its medal sprite, an arrow for rank movement, and the point value with an
 * optional icon. Each setter writes only its own widgets, so callers combine them as needed.
 */
using UnityEngine;

public class CommonRankingListItem : MonoBehaviour {
	/// <summary> 表示するアイコンの種類 </summary>
	public enum RankingPointIcon {
		Heart,
		PresentBox,
		None,
	}

	[SerializeField] private AvatarIconView iconView;
	[SerializeField] private RankIcon rankIcon;
	[SerializeField] private UILabel playerName;
	[SerializeField] private UILabel playerLavel;
	[SerializeField] private UILabel rankingPointLabel;
	[SerializeField] private UIButton gotoOtherButton;
	[SerializeField] private UILabel rankingNumber;
	[SerializeField] private UISprite medalSprite;
	[SerializeField] private GameObject icons;
	[SerializeField] private GameObject heartRankingIcon;
	[SerializeField] private GameObject presentBoxIcon;
	[SerializeField] private UISprite stateSprite;

	private static readonly string UpperSprite = "RankingArrow0";
	private static readonly string LowerSprite = "RankingArrow1";
	private static readonly string SameSprite = "RankingArrow2";

	/// <summary>
	/// 引数に渡されたUserProfileをもとに描画を初期化する。
	/// </summary>
	public void Initialize (UserProfileModel userProfile) {

		iconView.Model = userProfile.HeadAvatar;
		playerName.text = UserDecorator.FamilyName(userProfile);
		playerLavel.text = userProfile.Level.ToString();
		rankIcon.Initialize(userProfile.MstRank);

		gotoOtherButton.onClick.Clear();
		// Clearing first stops a reused row from keeping the previous user's handler, so a tap
		// visits only the latest user.
		gotoOtherButton.onClick.Add (new EventDelegate (VisitTo (userProfile.Id)));
	}

	/// <summary>
	/// ランキングにおけるポイント情報を引数をもとにセットする
	/// </summary>
	public void SetRankingPoint (int point, RankingPointIcon icon) {
		SetRankingPoint(point.ToString () , icon);
	}

	/// <summary>
	/// ランキング画面のデータにふさわしい文字列と
	/// アイコンを引数をもとにセットする
	/// </summary>
	public void SetRankingPoint (string pointString, RankingPointIcon icon) {
		this.rankingPointLabel.text = pointString;
		ShowRankingPointIcon(icon);
	}

	/// <summary>
	/// ランキング数値を与えられた値をもとに初期化する。
	/// </summary>
	public void SetRanking (int ranking) {
		rankingNumber.text = ranking.ToString();

		// The medal sprite name is chosen by RankingModel from the rank number alone.
		medalSprite.spriteName = RankingModel.MedalSpriteName(ranking);
	}

	/// <summary>
	/// ランキング状況に応じて矢印のスプライトを変化させる
	/// </summary>
	public void SetRankingSituation (RankingModel.Situations situation) {
		// Re-enabled on every call, so a row that a None situation hid shows its arrow again when
		// given any other situation.
		this.stateSprite.enabled = true;

		switch (situation) {
			case RankingModel.Situations.Upper:
				this.stateSprite.spriteName = UpperSprite;
				break;

			case RankingModel.Situations.Same:
				this.stateSprite.spriteName = SameSprite;
				break;

			case RankingModel.Situations.Lower:
				this.stateSprite.spriteName = LowerSprite;
				break;

			case RankingModel.Situations.None :
				this.stateSprite.enabled = false;
				break;
		}
	}

	public void SetRankingWithSituation (int rankingNumber, RankingModel.Situations situation) {
		SetRanking(rankingNumber);
		SetRankingSituation(situation);
	}

	/// <summary>
	/// The closure captures only the id; FamilyHead is read when the button is tapped, not at
	/// Initialize.
	/// </summary>
	private EventDelegate.Callback VisitTo (int id) {
		return () => {
			IngameController.Instance.VisitStranger (
				SingletonBehaviour<AvatarManager>.Instance.FamilyHead,
				id);
		};
	}

	private void ShowRankingPointIcon (RankingPointIcon icon) {
		// These changes only go one way. Heart and PresentBox activate their own icon without
		// hiding the other. None hides the whole icons group and moves the label to (15, -7), and
		// no case here reverses either change.
		switch (icon) {
			case RankingPointIcon.Heart:
				heartRankingIcon.SetActive(true);
				break;
			case RankingPointIcon.PresentBox:
				presentBoxIcon.SetActive(true);
				break;
			default:
				icons.SetActive(false);
				rankingPointLabel.transform.localPosition = new Vector2(15f, -7f);
				break;
		}
	}
}

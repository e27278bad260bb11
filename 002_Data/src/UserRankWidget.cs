/*
 * Displays the user's level and rank progress on two sliders and their number labels, plus an
 * achievement button effect. Initialize caches the rank points and sets both bars without
 * animation. Later calls to UpdateRankPoint compare against that cache to detect a rank-level rise
 * before animating.
 */
using UnityEngine;
using Model;

public class UserRankWidget : MonoBehaviour {

	[SerializeField]
	private AchievementButton achievementButton;
	[SerializeField]
	private UILabel levelLabel;
	[SerializeField]
	private SliderAnimation expPointSlider;
	[SerializeField]
	private UILabel expPointLabel;
	[SerializeField]
	private UILabel nextExpPointLabel;
	[SerializeField]
	private GameObject expNumberLabels;
	[SerializeField]
	private GameObject levelLock;
	[SerializeField]
	private RankIcon rankIcon;
	[SerializeField]
	private SliderAnimation rankPointSlider;
	[SerializeField]
	private UILabel rankPointLabel;
	[SerializeField]
	private UILabel nextRankPointLabel;
	[SerializeField]
	private GameObject rankPointNumberLabels;
	[SerializeField]
	private GameObject rankLock;

	public Transform AchievementTransform {
		get { return achievementButton.transform; }
	}

	public Transform ExpTransform {
		get { return expPointSlider.transform; }
	}

	public Transform RankTransform {
		get { return rankPointSlider.transform; }
	}

	private UserModel user;
	private int currentRankPoint;

	public void Initialize() {
		user = Game.User;
		// Cached so a later UpdateRankPoint can tell the rank before the update from the current
		// one.
		currentRankPoint = user.RankPoint;
		expPointSlider.MaxValue = user.Rank.UserLevelLimit;
		rankPointSlider.MaxValue = MstRank.UserRankLimit;
		UpdateRankIcon();
		UpdateExpPointLabel(false);
		UpdateRankPoint(false);
	}

	public void UpdateRankIcon() {
		// Outside the tutorial, the button shines if any achievement is achieved or the
		// achievement supplemental tutorial is not done.
		bool isShine = !SingletonBehaviour<TutorialManager>.Instance.InTutorial && (user.achievementTrackers.ExistsAchieved() || !user.IsDoneSupplementalTutorial(SupplementalTutorialModel.Categories.Achievement));
		achievementButton.ChangeEffect(isShine);
		rankIcon.Initialize(user.Rank);
	}

	public void ForceShineRankIcon() {
		achievementButton.ChangeEffect(true);
	}

	public void UpdateExpPointLabel(bool animate = true) {
		expPointSlider.MaxValue = user.Rank.UserLevelLimit;
		// Progress is taken within the current level's span: the level's total minus the previous
		// level's total.
		int maxLevelPoint = MstLevel.FindByLevel(user.Level).ExpPoint;
		int minLevelPoint = MstLevel.FindByLevel(user.Level - 1).ExpPoint;

		int currentExpPoint = user.ExpPoint - minLevelPoint;
		int maxExpPoint = maxLevelPoint - minLevelPoint;

		// Integer part is completed levels. For example, at level 5 with totals of 400 and 500 and
		// 450 points, this gives 50/100, so 4.5.
		float targetValue = (user.Level - 1) + (float)currentExpPoint / (float)maxExpPoint;

		if (animate) {
			expPointSlider.MoveToTarget(targetValue);
			var labelCounter = expPointLabel.GetComponent<LabelCounterAnimation>();
			labelCounter.StartCounterAnimation(currentExpPoint);
		}
		else {
			expPointSlider.SetValue(targetValue);
			expPointLabel.text = currentExpPoint.ToString();
		}
		nextExpPointLabel.text = maxExpPoint.ToString();
		levelLabel.text = user.Level.ToString();
		UpdateLevelLock();
	}

	private void UpdateLevelLock() {
		levelLock.SetActive(user.IsLevelRestricted);
		expNumberLabels.SetActive(!user.IsLevelRestricted);
	}

	public void UpdateRankPoint(bool animate = true) {
		// Derived from the cached points, which are then replaced, so each rank rise is seen once.
		MstRank beforeRank = MstRank.RankForPoint(currentRankPoint);
		MstRank currentRank = user.Rank;
		currentRankPoint = user.RankPoint;

		// On a rank-level rise, the level cap is raised and facilities that ask for it are told
		// the old and new levels.
		if (currentRank.Level > beforeRank.Level)
		{
			expPointSlider.MaxValue = currentRank.UserLevelLimit;
			var facilities = SingletonBehaviour<FacilityManager>.Instance.FindAll((f) => f.IsCallChangeRankLevel());
			foreach (var facility in facilities)
			{
				facility.OnChangeRankLevel(beforeRank.Level, currentRank.Level);
			}
		}
		// Plus one because RangeMax is inclusive: a range of 100 to 199 spans 100 points.
		int maxRankPoint = currentRank.RangeMax + 1;
		int minRankPoint = currentRank.RangeMin;

		int currentPoint = user.RankPoint - minRankPoint;
		int maxPoint = maxRankPoint - minRankPoint;

		// For example, rank level 3 with 150 points in a range of 100 to 199 gives 2 + 50/100 =
		// 2.5.
		float targetValue = (currentRank.Level - 1) + (float)currentPoint / (float)maxPoint;

		if (animate) {
			rankPointSlider.MoveToTarget(targetValue);
			var labelCounter = rankPointLabel.GetComponent<LabelCounterAnimation>();
			labelCounter.StartCounterAnimation(currentPoint);
		}
		else {
			rankPointSlider.SetValue(targetValue);
			rankPointLabel.text = currentPoint.ToString();
		}
		nextRankPointLabel.text = maxPoint.ToString();
		// At the maximum rank, the lock replaces the number labels.
		rankLock.SetActive(user.IsRankMax);
		rankPointNumberLabels.SetActive(!user.IsRankMax);

		UpdateRankIcon();
		UpdateLevelLock();
	}
}

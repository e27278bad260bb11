/*
 * Builds the achievement list: sorts the user's trackers in place by descending DisplayOrder,
 * fills a recycling scroll view with AchievementItem rows, and shows collected grades over the
 * total possible.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementView : BaseUI
{
	[SerializeField]
	UIRollScrollView scrollView;

	[SerializeField]
	Prefab itemPrefab;

	[SerializeField]
	UILabel achievementLabel;

	List<AchievementTrackerModel> trackers = new List<AchievementTrackerModel>();

	void Start()
	{
		var all = IngameController.Instance.User.achievementTrackers;
		all.Sort((a, b) => { return a.Mst.DisplayOrder - b.Mst.DisplayOrder; });
		all.Reverse();
		trackers = all;
		SetAchievementLabel();
		InitializeScrollView();
	}

	private void InitializeScrollView()
	{
		var items = scrollView.Initialize(trackers.Count, itemPrefab.gameObject, 6);
		for (var i = 0; i < items.Count; ++i) {
			var item = items[i].GetComponent<AchievementItem>();
			item.Initialize(trackers[i]);
			// Each collection recounts the header label.
			item.onCollectButtonTap = SetAchievementLabel;			
		}
		// Recycled rows are rebound to the tracker at their new index.
		scrollView.onUpdateItem = OnCirculateItem;
	}

	void OnCirculateItem(int number, GameObject item)
	{
		var trackerItem = item.GetComponent<AchievementItem>();
		trackerItem.Initialize(trackers[number]);
	}

	void SetAchievementLabel()
	{
		var achieved = CalculateAchievedCount();
		var all = trackers.Count * AchievementTrackerModel.MaxGrade;
		achievementLabel.text = string.Format("{0}/{1}", achieved, all);
	}

	int CalculateAchievedCount()
	{
		int count = 0;
		foreach (var tracker in trackers)
		{
			// Grades below the current one count as collected: grade 1 adds 0 and grade 4 adds 3,
			// capped at MaxGrade.
			count += Mathf.Clamp(tracker.grade - 1, 0, AchievementTrackerModel.MaxGrade);
		}

		return count;
	}
}

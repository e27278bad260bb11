/*
 * Renders one achievement tracker as a list row: labels and a progress slider for its current
 * grade, one icon per grade, and either a collect button, a not-yet marker or an all-collected
 * marker. Initialize binds a model and redraws. A collect tap grants the current grade's reward
 * locally, sends ReceiveReward, notifies the owner through onCollectButtonTap and redraws.
 */
using System;
using System.Collections.Generic;
using UniPromise;
using UniRx;
using UnityEngine;

public class AchievementItem : MonoBehaviour
{
	[SerializeField]
	UILabel titleLabel;

	[SerializeField]
	UILabel detailLabel;

	[SerializeField]
	UILabel crystalLabel;

	[SerializeField]
	UILabel rankPointLabel;

	[SerializeField]
	UILabel achievementLevelLabel;

	[SerializeField]
	UILabel progressLabel;

	[SerializeField]
	UISlider slider;

	[SerializeField]
	GameObject allAchieved;

	[SerializeField]
	GameObject nonattainment;

	[SerializeField]
	UIButton collectButton;

	[SerializeField]
	List<AchievementIcon> achievementIcons;

	AchievementTrackerModel trackerModel;

	/// <summary>
	/// Set by the owning view, and invoked after a collection, before the row redraws.
	/// </summary>
	public Action onCollectButtonTap;

	public void Initialize(AchievementTrackerModel model)
	{
		trackerModel = model;
		UpdateView();
	}

	void UpdateView()
	{
		UpdateLabels();
		UpdateIcons();
		if(trackerModel.IsAllCollected)
		{
			allAchieved.SetActive(true);
			collectButton.gameObject.SetActive(false);
			nonattainment.SetActive(false);
		}
		else
		{
			allAchieved.SetActive(false);
			bool achieved = trackerModel.IsAchieved;
			collectButton.gameObject.SetActive(achieved);
			nonattainment.SetActive(!achieved);
		}
	}
	void UpdateIcons()
	{
		for (var i = 0; i < achievementIcons.Count; ++i) {
			var icon = achievementIcons[i];
			AchievementIcon.State iconState;
			// Icon i stands for grade i + 1, and grades below the tracker's current grade are
			// already collected. With grade 3, icons 0 and 1 show Achieved, and icon 2 shows
			// Achievable only if grade 3's target is met.
			if (i + 1 < trackerModel.grade) {
				iconState = AchievementIcon.State.Achieved;
			} else if (trackerModel.CheckAchievedByGrade(i + 1)) {
				iconState = AchievementIcon.State.Achievable;
			} else {
				iconState = AchievementIcon.State.Nonattainment;
			}
			icon.UpdateView(iconState);
		}
	}

	void UpdateLabels()
	{
		var grade = trackerModel.CurrentMstGrade;

		titleLabel.text = trackerModel.TitleText;

		detailLabel.text = trackerModel.DescriptionText;

		crystalLabel.text = grade.RewardCrystal.ToString();

		rankPointLabel.text = grade.RewardRankPoint.ToString();

		achievementLevelLabel.text = Localization.Format("AchievementItem.GetReward", grade.Number);

		int amount = trackerModel.Amount;
		int requiredAmount = grade.RequiredAmount;

		progressLabel.text = string.Format("{0}/{1}", amount, requiredAmount);
		// Float division: an amount of 5 out of 10 gives 0.5.
		slider.value = (float)amount / (float)requiredAmount;
	}

	/// <summary>
	/// 報酬の獲得演出、バックエンドへの契約、報酬をユーザーに反映する処理を行う
	/// </summary>
	public void OnCollectButtonTap()
	{
		var position = Vector3.zero;
		var grade = trackerModel.CurrentMstGrade;

		Game.User.Crystal += grade.RewardCrystal;
		SingletonBehaviour<IconLauncher>.Instance.CreateHomingCrystalIcon(position, grade.RewardCrystal);
		IngameController.Instance.AddRankPoint(grade.RewardRankPoint, position, IconLauncher.Type.Homing);

		// The icon of the grade being collected, at index grade - 1.
		var icon = achievementIcons[trackerModel.grade - 1];
		icon.PlayAchieveEffect();

		// The button stays disabled until the ReceiveReward promise resolves. AddTo ties that
		// subscription to this component's lifetime.
		collectButton.isEnabled = false;
		trackerModel.ReceiveReward().Done(_ =>
			collectButton.isEnabled = true
		).AddTo(this);

		var view = IngameController.Instance.IngameUIRoot;
		view.AchievementChangeEffect(
			IngameController.Instance.User.achievementTrackers.ExistsAchieved()
		);
		if (onCollectButtonTap != null)
		{
			onCollectButtonTap();
		}
		UpdateView();
	}
}

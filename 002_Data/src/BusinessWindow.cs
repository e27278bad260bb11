/*
 * Hosts one of four business views, each created once by its Initialize method and set as the
 * root. Every Initialize method also rebinds the press detectors to OnPressOther. OnPressOther
 * forwards presses only while a BusinessRewardView is on top of the local navigation.
 */
using UnityEngine;

public class BusinessWindow : WindowUI
{
	[SerializeField] private ApparelPressDetector[] pressDetectors;
	private BusinessView businessView;
	private BusinessSituationView businessSituationView;
	private BusinessRewardView rewardView;
	private BusinessFriendDispatcherView dispacherView;

	public void Initialize(System.Action onStart, System.Action onRecall)
	{
		if (businessView == null) {
			businessView = UIManager.Instance.GenerateUI<BusinessView>();
			businessView.onStart = onStart;
			businessView.onRecall = onRecall;
			businessView.Initialize();
			SetRootUI(businessView);
		}
		// Detectors are rebound on every call, even when the view already exists.
		foreach (var d in pressDetectors) {
			d.onPressed = OnPressOther;
		}
	}

	public void InitializeSituation(UserModel user, System.Action<GameTime> onShorten)
	{
		if (businessSituationView == null) {
			businessSituationView = UIManager.Instance.GenerateUI<BusinessSituationView>();
			businessSituationView.Initialize(user);
			businessSituationView.onShorten = onShorten;
			SetRootUI(businessSituationView);
		}
		foreach (var d in pressDetectors) {
			d.onPressed = OnPressOther;
		}
	}

	public void InitializeFriendDispatcher(UserProfileModel player, BusinessModel model, System.Action onComplete)
	{
		if (dispacherView == null) {
			dispacherView = UIManager.Instance.GenerateUI<BusinessFriendDispatcherView>();
			// Here the view becomes root before it is initialised, unlike the business view above.
			SetRootUI(dispacherView);
			dispacherView.Initialize(player, model);
			dispacherView.onCompleted = onComplete;
		}
		foreach (var d in pressDetectors) {
			d.onPressed = OnPressOther;
		}
	}

	public void InitializeRewards()
	{
		// The reward view is created once; later calls only rebind the detectors.
		if (rewardView == null) {
			rewardView = UIManager.Instance.GenerateUI<BusinessRewardView>();
			SetRootUI(rewardView);
			rewardView.Initialize();
		}
		foreach (var d in pressDetectors) {
			d.onPressed = OnPressOther;
		}
	}

	private void OnPressOther(ApparelPressDetector detector, bool isPressed)
	{
		// Any other top view ignores the press.
		if (localNavigation.TopUI is BusinessRewardView) {
			BusinessRewardView view = localNavigation.TopUI as BusinessRewardView;
			view.OnPressOther(detector, isPressed);
		}
	}
}

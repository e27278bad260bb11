/*
 * Parade window that picks its root screen. When the current event is inactive it shows the reward
 * view; otherwise it shows the menu (Initialize) or the member view (InitializeAsMember). Both
 * entry points then route every press detector to OnPressOther, which forwards presses only while
 * the reward view is on top.
 */
using UnityEngine;

public class ParadeMenuWindow : WindowUI
{
	[SerializeField] ApparelPressDetector[] pressDetectors;

	public void Initialize()
	{
		if (!EvtParade.Current.IsActive)
		{
			OpenRewardView();
		}
		else
		{
			OpenMenuView();
		}

		foreach (ApparelPressDetector detector in pressDetectors)
		{
			detector.onPressed = OnPressOther;
		}
	}

	public void InitializeAsMember()
	{
		if (!EvtParade.Current.IsActive)
		{
			OpenRewardView();
		}
		else
		{
			ParadeMemberView view = UIManager.Instance.GenerateUI<ParadeMemberView>();
			SetRootUI(view);
			view.Initialize();
		}

		foreach (ApparelPressDetector detector in pressDetectors)
		{
			detector.onPressed = OnPressOther;
		}
	}

	private void OpenRewardView()
	{
		ParadeRewardView rewardView = UIManager.Instance.GenerateUI<ParadeRewardView>();
		SetRootUI(rewardView);
		rewardView.Initialize();
	}

	private void OpenMenuView()
	{
		ParadeMenuView menuView = UIManager.Instance.GenerateUI<ParadeMenuView>();
		SetRootUI(menuView);
		menuView.Initialize();
	}

	private void OnPressOther(ApparelPressDetector detector, bool isPressed)
	{
		// Presses are ignored while any other screen is on top.
		if (localNavigation.TopUI is ParadeRewardView)
		{
			ParadeRewardView view = localNavigation.TopUI as ParadeRewardView;
			view.OnPressOther(detector, isPressed);
		}
	}
}

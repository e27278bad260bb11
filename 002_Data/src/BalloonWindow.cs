/*
 * Hosts the balloon screens inside one window. Each Initialize overload builds its view through
 * the UIManager on first use, then makes it the root UI. The overloads cover the player's own
 * balloon with a flight callback, a neighbour's balloon with a pack callback, and the reward list.
 * All of them wire the press detectors to OnPressOther, which passes presses on only while the
 * reward view is on top of the local navigation.
 */
using System;
using UnityEngine;

public class BalloonWindow : WindowUI
{
    [SerializeField] private ApparelPressDetector[] pressDetectors;

    private BalloonView balloonView;
    private BalloonRewardView rewardView;

    public void Initialize(Action onFlight)
    {
        if (balloonView == null)
        {
            // Creation is guarded by the null check, so calling again keeps the existing view and
            // its first callback; only the detector wiring is repeated.
            balloonView = SingletonBehaviour<UIManager>.Instance.GenerateUI<BalloonView>("BalloonView");
            balloonView.Initialize(onFlight);
            SetRootUI(balloonView);
        }

        foreach (ApparelPressDetector detector in pressDetectors)
        {
            detector.onPressed = OnPressOther;
        }
    }

    public void Initialize(UserProfileModel player,Action<BalloonCargoModel> onPack = null)
    {
        if (balloonView == null)
        {
            balloonView = SingletonBehaviour<UIManager>.Instance.GenerateUI<BalloonView>("BalloonView");
            balloonView.InitializeNeighbor(player);
            balloonView.OnPack = onPack;
            SetRootUI(balloonView);
        }

        foreach (ApparelPressDetector detector in pressDetectors)
        {
            detector.onPressed = OnPressOther;
        }
    }

    public void InitializeRewards()
    {
        if (rewardView == null)
        {
            rewardView = SingletonBehaviour<UIManager>.Instance.GenerateUI<BalloonRewardView>("BalloonRewardView");
            // Here the view is made root before its Initialize runs, unlike the balloon view
            // above.
            SetRootUI(rewardView);
            rewardView.Initialize();
        }

        foreach (ApparelPressDetector detector in pressDetectors)
        {
            detector.onPressed = OnPressOther;
        }
    }

    private void OnPressOther(ApparelPressDetector detector, bool isPressed)
    {
        // Presses are dropped when any other UI is on top.
        if (localNavigation.TopUI is BalloonRewardView)
        {
            var rewardView = localNavigation.TopUI as BalloonRewardView;
            rewardView.OnPressOther(detector, isPressed);
        }
    }
}

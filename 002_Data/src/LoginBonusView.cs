/*
 * Shows the normal login-bonus calendar. Initialize loads every master reward, shows the last
 * day's reward in its own slot, and builds the base view. Unless the calendar is a history view,
 * it then plays the maid animation and opens the result window. InitializeFirstSpecial shows the
 * same calendar with every reward greyed out and waits for a screen tap. It then closes the view
 * and opens the special-bonus view in a new LoginBonusWindow.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoginBonusView : LoginBonusViewBase
{
    [SerializeField]
    private RuntimeAnimatorController slideupUIAnimation;
    [SerializeField]
    private LoginBonusRewardItem lastDayRewardItem;
    [SerializeField]
    private GameObject specialMessageBalloon;

    public override void Initialize(LoginBonusModel.Reward reward, bool isHistory)
    {
        // SetField must come before base.Initialize, because the base builds its cells from
        // rwdDataList.
        SetField(new List<Model.LoginBonusRewardBase>(Game.Mst.LoginBonusRewards.ToArray()),
            Localization.Get("LoginBonusView.Butler.Message.Normal"), maidMessageBalloon);

        SetLastBonusIcon();
        base.Initialize(reward, isHistory);

        if (!isHistory)
        {
            BeginAnimation(OpenResultWindow);
        }
    }


    public void InitializeFirstSpecial(LoginBonusModel.Reward specialReward, LoginBonusModel normalModel)
    {
        SetField(new List<Model.LoginBonusRewardBase>(Game.Mst.LoginBonusRewards.ToArray()),
            Localization.Get("LoginBonusView.Butler.Message.Normal"), specialMessageBalloon);

        SetLastBonusIcon();
        base.Initialize(normalModel.ConvartModelToLoginBonusReward(), false);
        
        // Greying out every cell and the last-day slot shows the normal calendar with nothing
        // received in this flow.
        lastDayRewardItem.SetItemActive(false);
        foreach (var item in bonusItems)
        {
            item.SetActiveRewardItem(false);
        }
        
        BeginAnimation(delegate()
            {
                // The handler clears itself on the first tap, so the transition runs only once.
                SingletonBehaviour<UIManager>.Instance.OnTapScreenLock = () =>
                {
                    SingletonBehaviour<UIManager>.Instance.OnTapScreenLock = null;
                    
                    ChangeSpecialBonusWindow(specialReward);
                };
            }
        );
    }

    private void SetLastBonusIcon() 
    {
        // SetField has sorted the list by day, so this is the reward with the highest DayNumber.
        // An empty list throws here.
        var lastIndex = rwdDataList.Count - 1;
        var reward = rwdDataList[lastIndex];
        lastDayRewardItem.Initialize(reward);
    }

    private void ChangeSpecialBonusWindow(LoginBonusModel.Reward specialReward)
    {
        var baseUI = navigation.BaseUI;
        // The host's previous OnDisappeared is handed to the new window, so whatever ran when this
        // flow closed still runs when the special window closes.
        var disappearAction = baseUI.OnDisappeared;

        baseUI.OnDisappeared = () =>
        {
            SingletonBehaviour<UIManager>.Instance.Unlock();

            var window = SingletonBehaviour<UIManager>.Instance.PresentUI<LoginBonusWindow>("LoginBonusWindow");
            window.OnDisappeared = disappearAction;

            // A transparent lock is held while the special-bonus view opens in the new window.
            SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Transparent);

            window.OpenSpecialBonusView(specialReward, false);
        };

        baseUI.ChangeAnimation(slideupUIAnimation);
        baseUI.Close();
    }
}

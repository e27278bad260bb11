/*
 * Hosts the login-bonus views. Each open method generates a view by its prefab name, initializes
 * it, and sets it as the window's root UI. The normal and first-special paths both use
 * LoginBonusView; the special path uses SpecialLoginBonusView.
 */
using UnityEngine;

public class LoginBonusWindow : WindowUI
{
    public void OpenLoginBonusView(LoginBonusModel.Reward reward, bool isHistory)
    {
        var view = SingletonBehaviour<UIManager>.Instance.GenerateUI<LoginBonusView>("LoginBonusView");
        view.Initialize(reward, isHistory);
        this.SetRootUI(view);
    }

    public void OpenSpecialBonusView(LoginBonusModel.Reward reward, bool isHistory)
    {
        var view = SingletonBehaviour<UIManager>.Instance.GenerateUI<SpecialLoginBonusView>("SpecialLoginBonusView");
        view.Initialize(reward, isHistory);
        this.SetRootUI(view);
    }

    public void InitializeFirstSpecial(LoginBonusModel.Reward specialReward, LoginBonusModel normalModel)
    {
        var view = SingletonBehaviour<UIManager>.Instance.GenerateUI<LoginBonusView>("LoginBonusView");
        view.InitializeFirstSpecial(specialReward, normalModel);
        this.SetRootUI(view);
    }
}

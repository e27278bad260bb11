/*
 * Window that creates, roots and initializes its CityPartyAvatarSelectView once; any later
 * Initialize call returns early.
 */
using UnityEngine;

public class CityPartyAvatarSelectWindow : WindowUI
{
    CityPartyAvatarSelectView view;

    public void Initialize()
    {
        if (view != null)
        {
            return;
        }

        this.view = SingletonBehaviour<UIManager>.Instance.GenerateUI<CityPartyAvatarSelectView>();
        SetRootUI(view);
        this.view.Initialize();
    }
}

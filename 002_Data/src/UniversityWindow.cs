/*
 * Window whose root UI is a newly generated, initialized avatar select view.
 */
using UnityEngine;

public class UniversityWindow : WindowUI
{
    public void Initialize()
    {
        var view = SingletonBehaviour<UIManager>.Instance.GenerateUI<UniversityAvatarSelectView>();
        view.Initialize();
        SetRootUI(view);
    }
}

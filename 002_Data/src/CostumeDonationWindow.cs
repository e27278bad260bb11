/*
 * Hosts a newly generated costume donation view as its root UI, and on close also closes any color
 * picker that view has open.
 */
using UnityEngine;

public class CostumeDonationWindow : WindowUI
{

    CostumeDonationView view;

    public void Initialize()
    {
        view =
               SingletonBehaviour<UIManager>.Instance
                               .GenerateUI<CostumeDonationView>();
        view.Initialize();

        SetRootUI(view);
    }

    public override void OnCloseButtonClicked()
    {
        base.Close();
        view.CloseColorPicker();
    }

}

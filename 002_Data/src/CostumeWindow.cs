/*
 * Creates a CostumeView as the root UI and forwards presses from its detectors to whichever of
 * CostumeView or ChangeClothesView is on top of the local navigation.
 */
using UnityEngine;

public class CostumeWindow : WindowUI
{
    [SerializeField]
    ApparelPressDetector[] pressDetectors;

    void Start()
    {
        CostumeView view =
               SingletonBehaviour<UIManager>.Instance.
               GenerateUI<CostumeView>();

        SetRootUI(view);

        foreach (var pressDetector in pressDetectors)
        {
            pressDetector.onPressed = OnPressOther;
        }
    }

    void OnPressOther(ApparelPressDetector detector, bool isPressed)
    {
        // Presses are ignored when any other UI is on top.
        if (localNavigation.TopUI is CostumeView)
        {
            var costumeView = localNavigation.TopUI as CostumeView;
            costumeView.OnPressOther(detector, isPressed);
        }
        else if (localNavigation.TopUI is ChangeClothesView)
        {
            var changeClothesView = localNavigation.TopUI as ChangeClothesView;
            changeClothesView.OnPressOther(detector, isPressed);
        }
    }

}

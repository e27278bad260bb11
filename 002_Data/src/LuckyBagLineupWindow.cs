/*
 * Hosts the lineup view as its root UI, forwards presses from its own detectors to that view so
 * the mannequin panel closes, and closes the panel when the window closes.
 */
using UnityEngine;

public class LuckyBagLineupWindow : WindowUI
{
    [SerializeField] ApparelPressDetector[] pressDetectors;

    public void Initialize()
    {
        var view = SingletonBehaviour<UIManager>.Instance.GenerateUI<LuckyBagLineupView>();
        view.Initialize();
        SetRootUI(view);

        // マネキン出す/閉じる処理
        foreach (var pressDetector in pressDetectors)
        {
            pressDetector.onPressed = OnPressOther;
        }
    }

    //############ マネキン画面 ############
    // このView上の表示以外をTapしたらマネキン解除
    private void OnPressOther(ApparelPressDetector detector, bool isPressed)
    {
        // Presses are forwarded only while the lineup view is the top UI of this window's
        // navigation.
        if (localNavigation.TopUI is LuckyBagLineupView)
        {
            (localNavigation.TopUI as LuckyBagLineupView).OnPressOther(detector, isPressed);
        }
    }
    
    public override void Close(bool animation)
    {
        base.Close(animation);

        if (localNavigation.TopUI is LuckyBagLineupView)
        {
            (localNavigation.TopUI as LuckyBagLineupView).CloseMannequinPanel();
        }
    }
}

/*
 * Hosts an AvatarWidgetView inside a window. Initialize generates the view and sets it as the
 * root, and Start later passes it to the stored callback so the caller chooses which view
 * Initialize variant to run. With ConfirmClose set, escape takes the close-button path.
 */
using System;
using UnityEngine;

public class AvatarWindow : WindowUI
{
    private AvatarWidgetView view;

    private Action<AvatarWidgetView> onStart;

    public void Initialize(Action<AvatarWidgetView> onStart, UITheme windowTheme = null)
    {
        this.Theme = windowTheme;

        this.view = SingletonBehaviour<UIManager>.Instance.GenerateUI<AvatarWidgetView>("AvatarWidgetView");

        this.onStart = onStart;

        SetRootUI(view);
    }

    void Start()
    {
        onStart(view);
    }

    public override bool OnEscapeKeyPress(bool animation)
    {
        if (ConfirmClose)
        {
            OnCloseButtonClicked();
            return true;
        }

        return base.OnEscapeKeyPress(animation);
    }
}

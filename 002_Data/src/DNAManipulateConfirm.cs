/*
 * Confirmation popup that shows an avatar loaded with ForceAdultNoCache and synced animation.
 * GeneratePopup presents it, and OnManipulate closes it before invoking onManipulate if that is
 * set.
 */
using System;
using UniRx;
using UnityEngine;

public class DNAManipulateConfirm : WindowUI
{
    [SerializeField]
    private UIAvatarView avatarView;

    public AvatarModel avatarModel;
    public System.Action onManipulate;

    public static DNAManipulateConfirm GeneratePopup()
    {
        var ui = SingletonBehaviour<UIManager>.Instance.PresentUI<DNAManipulateConfirm>();
        return ui;
    }

    public void SetupView(AvatarModel model)
    {
        avatarView.Load(model, AtlasOption.ForceAdultNoCache);
        avatarView.Control.SyncAnimation(model);
    }

    public void OnManipulate()
    {
        Close();

        if (this.onManipulate != null) this.onManipulate();
    }
}

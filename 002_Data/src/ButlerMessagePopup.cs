/*
 * A popup showing the butler avatar with a message and an optional supplementary line. Generate
 * opens it through UIManager, builds the avatar under the NGUIAvatar object with the requested
 * animation, and stores the callback to run when the popup disappears.
 */
using System;
using UnityEngine;
using UniRx;

public class ButlerMessagePopup : WindowUI
{
    [SerializeField]
    GameObject NGUIAvatar;
    [SerializeField]
    UILabel messageLabel;
    [SerializeField]
    UILabel supplementLabel;

    #region WindowManager
    public static ButlerMessagePopup Generate(string message, AnimationRequest animRequest, System.Action onDisappeared = null, string supplementaryText = null, string animName = null)
    {
        var popup = SingletonBehaviour<UIManager>.Instance.PresentUI<ButlerMessagePopup>("ButlerMessagePopup");
        popup.Initialize(message, supplementaryText, animRequest);
        // Set after Initialize; passing null clears any earlier callback.
        popup.OnDisappeared = onDisappeared;

        return popup;
    }

    public static ButlerMessagePopup Generate(string message, System.Action onDisappeared = null, string supplementaryText = null)
    {
        return Generate(message, AnimationRequest.Idle(), onDisappeared, supplementaryText);
    }
    #endregion

    protected void Initialize(string message, string supplementaryText, AnimationRequest animRequest)
    {
        // The avatar is built from a dummy butler model, not from the user's own avatars.
        var control = AvatarManager.Avatars.GenerateNGUIControl(DummyAvatarModelFactory.Butler(), NGUIAvatar);
        control.ChangeAnimation(animRequest);

        messageLabel.text = message;
        // A missing supplementary label is allowed, so prefabs without one still initialize.
        if (supplementLabel != null) supplementLabel.text = supplementaryText;
    }

    public override void Close(bool animation)
    {
        base.Close(animation);
    }

    /// <summary>
    /// Button handler that closes the popup with its animation.
    /// </summary>
    public void OnCloseButttonTap()
    {
        Close(true);
    }
}

/*
 * Shows an avatar flipped horizontally and playing the requested animation, with a comment and a
 * text line, and reports the window's disappearance through onClose.
 */
using System;
using UnityEngine;

public class AvatarCommentWindow : WindowUI
{
    [SerializeField]
    private UIAvatarView avatarView;
    [SerializeField]
    private UILabel commentLabel;
    [SerializeField]
    private UILabel textLabel;

    public Action onClose;

    public void Initialize(AvatarModel avatar, string comment, string text, AnimationRequest animRequest)
    {
        avatarView.Load(avatar);
        avatarView.Flip = true;
        avatarView.Control.ChangeAnimation(animRequest);
        commentLabel.text = comment;
        textLabel.text = text;

        // Hooks into the base window's OnDisappeared, so onClose runs when the window disappears
        // rather than during Initialize.
        OnDisappeared = () => 
        { 
            Disappeared(); 
        };
    }

    private void Disappeared()
    {
        if (onClose != null) onClose();
    }
}

/*
 * Shows an avatar in its default costume on a two-sided view, with the name view initialized from
 * the avatar as passed, and applies the given UI theme.
 */
using UnityEngine;
using UniRx;
using UniPromise;

public class AvatarDefaultCostumeWindow : WindowUI
{
    [SerializeField]
    private UITwoSidesAvatarView avatarView;
    [SerializeField]
    private UIAvatarNameView avatarNameView;
    [SerializeField]
    private UISprite namePlateBack;

    public void Initialize(AvatarModel drawAvatar, UITheme theme)
    {
        avatarView.Load(drawAvatar.CloneWithDefaultCostume(), AtlasOption.NoCache);
        avatarNameView.Initialize(drawAvatar);
        this.Theme = theme;
    }
}

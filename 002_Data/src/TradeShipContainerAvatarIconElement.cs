/*
 * Shows an avatar container as a compact icon with a captain mark, hiding the equipment sprite and
 * the buff label. The avatar is found by the container's id in the user's list, and tone is passed
 * straight to the icon view.
 */
using UnityEngine;

public class TradeShipContainerAvatarIconElement : TradeShipContainerAvatarBaseElement
{
    [SerializeField] private AvatarIconView avatarIconView;
    [SerializeField] private GameObject captainIcon;
    [SerializeField] private UI2DSprite equipmentSprite;
    [SerializeField] private UILabel buffLabel;


    protected override void SetupView()
    {
        var avatarContainer = Container as TradeShipAvatarContainerModel;
        var avatar = Game.User.Avatars.Find(a => 
            a.id == avatarContainer.AvatarId
        );
        avatarIconView.Model = avatar;

        // キャプテン初期化
        captainIcon.gameObject.SetActive(avatarContainer.IsCaptain);

        equipmentSprite.gameObject.SetActive(false);
        buffLabel.gameObject.SetActive(false);
    }


    protected override void ToneUp()
    {
        avatarIconView.ToneUp();
    }

    protected override void ToneDown()
    {
        avatarIconView.ToneDown();
    }
}

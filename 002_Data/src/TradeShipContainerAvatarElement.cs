/*
 * Shows an avatar container as a full avatar panel with a captain mark; the equipment icon and
 * buff text are hidden each time. The avatar is looked up by the container's id in the user's
 * avatar list. Tone is applied by tinting the panel's control white or gray.
 */
using UnityEngine;

public class TradeShipContainerAvatarElement : TradeShipContainerAvatarBaseElement
{
    [SerializeField] private Transform avatarPanelRoot;
    [SerializeField] private Prefab avatarPanelPrefab;
    [SerializeField] private NGUIAvatarIcon avaterIcon;
    [SerializeField] private SpriteRenderer captainIconSprite;
    [SerializeField] private SpriteRenderer equipmentIconSprite;
    [SerializeField] private StyledText buffText;

    private AvatarPanel avatarPanel;

    protected override void SetupView()
    {
        var avatarContainer = Container as TradeShipAvatarContainerModel;
        // Find gives null when no user avatar has this id.
        var avatar = Game.User.Avatars.Find(a => 
            a.id == avatarContainer.AvatarId
        );

        // アバター画像を初期化
        if (avatarPanel == null) {
            // The panel is created once and reused when Initialize runs again for another
            // container.
            avatarPanel = avatarPanelPrefab.InstantiateTo<AvatarPanel>(avatarPanelRoot);
            avatarPanel.Option = AvatarPanel.IconOption.None;
        }
        avatarPanel.Initialize(
            avatar, 
            null, 
            false,
            null
        );
        avaterIcon.SetNGUIAvatar(avatarPanel.Control);

        // キャプテン初期化
        captainIconSprite.gameObject.SetActive(avatarContainer.IsCaptain);

        // 無効化処理
        equipmentIconSprite.gameObject.SetActive(false);
        buffText.gameObject.SetActive(false);
    }

    protected override void ToneUp()
    {
        // Tone can be applied from OnEnable before SetupView has created the panel, so a missing
        // panel is skipped.
        if (avatarPanel == null) return;
        avatarPanel.Control.SetColor(Color.white);
    }

    protected override void ToneDown()
    {
        if (avatarPanel == null) return;
        avatarPanel.Control.SetColor(Color.gray);
    }
}

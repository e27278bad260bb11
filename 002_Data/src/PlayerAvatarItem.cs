/*
 * Renders one friend's head avatar thumbnail, family rank and family name from the FriendUserModel
 * passed to Initialize.
 */
using UnityEngine;

public class PlayerAvatarItem : MonoBehaviour
{
    [SerializeField] private GameObject thumbnailObj;
    [SerializeField] private UILabel familyRankLabel;
    [SerializeField] private UILabel userNameLabel;
    FriendUserModel friendUser;

    public PlayerAvatarItem()
    {
    }

    public void Initialize(FriendUserModel friendUser)
    {
        this.friendUser = friendUser;
        UpdateView();
    }

    void UpdateView()
    {
        AvatarManager.Avatars.GenerateNGUIControl(friendUser.HeadAvatar, thumbnailObj);
        // When MstRank is null, the rank label is left as it was, so a reused item can keep an
        // earlier friend's rank text.
        if (friendUser.MstRank != null)
        {
            familyRankLabel.text = MstRankDecorator.RankText(friendUser.MstRank, false);
        }
        userNameLabel.text = UserDecorator.FamilyName(friendUser);
    }
}

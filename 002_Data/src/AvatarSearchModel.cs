/*
 * An avatar found by search, carrying server friend data that is turned into a cached FriendModel
 * on first read.
 */
using UnityEngine;
using UniRx;
using UnityEngine.UI;

public class AvatarSearchModel : AvatarModel
{

    // from server
    public Data.Friend friend;

    public AvatarSearchModel() : base() {}

    public FriendModel Friend
    {
        get
        {
            if (friendModel == null)
            {
                // The friend's user is replaced with one filled from the current UserProfile, and
                // this happens before the FriendModel is built from it.
                this.InitializeFriendModel();
                friendModel = new FriendModel(friend);
            }
            return friendModel;
        }
    }
    public FriendModel friendModel; 

    private void InitializeFriendModel()
    {
        friend.user = new Data.FriendUser();
        friend.user.id = UserProfile.Id;
        friend.user.level = UserProfile.Level;
        friend.user.nickname = UserProfile.Nickname;
        friend.user.mstRankId = UserProfile.MstRank.Id;
        friend.user.headAvatar = UserProfile.HeadAvatar;
    }
}

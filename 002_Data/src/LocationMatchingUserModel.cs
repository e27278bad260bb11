/*
 * Wraps a matching partner record, looking up its rank in master data when it is built, and uses
 * IsFirstTime to track whether a first marriage with this partner is pending. A record can also be
 * built from the local user, with room ID 0.
 */
using Model;
using Data;
using Api;
using UniPromise;
using UniRx;

public class LocationMatchingUserModel
{
    private Data.LocationMatchingUser data;

    public LocationMatchingUserModel ( Data.LocationMatchingUser data )
    {
        this.data = data;
        this.MstRank = Game.Mst.Ranks.FetchById( data.mstRankId );
        this.IsFirstTime = false;
    }

    public LocationMatchingUserModel ( UserModel user )
        : this ( new Data.LocationMatchingUser() { roomId = 0, userId = user.Id, nickname = user.Nickname, level = user.Level, mstRankId = user.Rank.Id } )
    {

    }

    public int? RoomId { get { return data.roomId; } }

    public int UserId { get { return data.userId; } }

    public string Nickname { get { return data.nickname; } }

    public Model.MstRank MstRank { get; protected set; }

    public int Level { get { return data.level; } }

    public bool IsFirstTime { get; protected set; }

    /// <summary>
    /// Any room ID counts, including 0, so a model built from a UserModel is a sender.
    /// </summary>
    public bool IsSender { get { return data.roomId.HasValue; } }

    public bool IsReceiver { get { return !IsSender; } }

    public FriendCategory? FriendCategory { get { return data.friendCategory; } }

    public UserProfileModel ToPlayer ()
    {
        return new UserProfileModel( new UserProfile()
        {
            nickname = Nickname,
            mstRankId = MstRank.Id,
            level = Level
        });
    }

    public Promise<bool> CheckMarriageWith ( UserModel user )
    {
        // With UserId 5 and user.Id 9, a receiver asks about (5, 9) and a sender about (9, 5); the
        // answer is stored in IsFirstTime.
        int user1 = IsReceiver ? UserId : user.Id;
        int user2 = IsReceiver ? user.Id : UserId;
        return LocationMatchingApi.IsFirstMarriage ( user1, user2 ).Done ( flag => IsFirstTime = flag );
    }

    public void DidCompleteFirstTime ()
    {
        IsFirstTime = false;
    }
}

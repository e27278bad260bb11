/*
 * Wraps Data.FriendUser, resolving the rank through Game.Mst.Ranks and wrapping the sub-status
 * once at construction. Game master data must therefore be loaded first, or Game.Mst is null and
 * construction throws.
 */
using UnityEngine;
using Data;
using UniRx;

public class FriendUserModel : Model.IIdentifiedModel
{
    private Data.FriendUser data;

    public FriendUserModel(Data.FriendUser data)
    {
        this.data       = data;
        this.MstRank    = Game.Mst.Ranks.FetchById(data.mstRankId);
        this.SubStatus  = new UserSubStatusModel(data.subStatus);
    }

    public int Id { get { return data.id; } }
    public string Nickname { get { return data.nickname; } }
    public GameTime LastAccessedAt { get { return data.lastAccessedAt; } }
    public int Level { get { return data.level; } }
    public Model.MstRank MstRank { get; private set; }
    public UserSubStatusModel SubStatus { get; private set; }
    public AvatarModel HeadAvatar { get { return data.headAvatar; } }
}

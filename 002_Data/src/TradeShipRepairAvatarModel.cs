/*
 * Wraps one crew member record assigned to a ship repair and resolves the actual avatar from the
 * user's avatars by its id.
 */
using Model;

/// <summary>
/// 修理船乗員のモデル
/// </summary>
public class TradeShipRepairAvatarModel : TradeShipContainerModel, IIdentifiedModel
{
    private Data.TradeShipRepairAvatar data;

    public TradeShipRepairAvatarModel( Data.TradeShipRepairAvatar data )
    {
        this.data = data;
    }

    public int Id { get { return data.id; } }
    public int TradeShipRepairId { get { return data.tradeShipRepairId; } }
    public int? AvatarId { get { return data.avatarId; } }
    public int RepairingAbility { get { return data.repairingAbility; } }

    public AvatarModel Avatar
    {
        get
        {
            // AvatarId must have a value here, because .Value throws when the record has no
            // avatar.
            return Game.User.Avatars.FindByID( AvatarId.Value );
        }
    }
}

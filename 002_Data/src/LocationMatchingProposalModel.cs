/*
 * Wraps a proposal record in read-only accessors and forwards creating, cancelling and retrying to
 * LocationMatchingProposalApi, each of which returns a promise.
 */
using Model;
using Data;
using Api;
using UniPromise;
using UniRx;

public class LocationMatchingProposalModel
{
    private Data.LocationMatchingProposal data;

    public LocationMatchingProposalModel ( Data.LocationMatchingProposal data )
    {
        this.data = data;
    }

    public int FromAvatarId { get { return data.fromAvatarId; } }

    public int ToAvatarId { get { return data.toAvatarId; } }

    public int FromRewardRankPoint { get { return data.fromRewardRankPoint; } }

    public int ToRewardRankPoint { get { return data.toRewardRankPoint; } }

    public int Compatibility { get { return data.compatibility; } }

    /// <summary>
    /// A compatibility of zero still counts as success; only negative values, such as -1, fail.
    /// </summary>
    public bool IsSuccessful { get { return data.compatibility >= 0; } }

    public bool RouletteTicketForFromUser { get { return data.rouletteTicketForFromUser; } }

    public bool RouletteTicketForToUser { get { return data.rouletteTicketForToUser; } }

    public Data.LocationMatchingProposal Data { get { return data; } }

    /// <summary>
    /// The API call yields the model directly; the avatar-select model passes the local avatar as
    /// the source and the partner's confirmed avatar as the target.
    /// </summary>
    public static Promise<LocationMatchingProposalModel> Create ( AvatarModel fromAvatar, AvatarModel toAvatar )
    {
        return LocationMatchingProposalApi.Create ( fromAvatar, toAvatar );
    }

    public Promise<Unit> Cancel ()
    {
        return LocationMatchingProposalApi.Cancel ( this );
    }

    public Promise<bool> Retry ( bool isUseCrystal )
    {
        return LocationMatchingProposalApi.Retry ( this, isUseCrystal );
    }
}

/*
 * Creates, cancels and retries a proposal between two avatars under
 * /api/location_matchings/proposals. Create takes the avatars and wraps the response in a
 * LocationMatchingProposalModel; Cancel and Retry identify the same pair from that model's from
 * and to avatar ids.
 */
using Data;
using ZaldeTia;
using UniPromise;
using UnityEngine;

namespace Api
{
    public class LocationMatchingProposalApi : ServerApi
    {
        readonly static string path = "/api/location_matchings/proposals";

        public LocationMatchingProposalApi()
        {
        }

        public static Promise<LocationMatchingProposalModel> Create(AvatarModel fromAvatar, AvatarModel toAvatar)
        {
            var param = new WWWForm();
            // The two ids go out as from and to, so swapping the arguments reverses the proposal's
            // direction.
            param.AddField("from_avatar_id", fromAvatar.id.Value);
            param.AddField("to_avatar_id", toAvatar.id.Value);
            return Post<LocationMatchingProposal>(path, param).Select(data => new LocationMatchingProposalModel(data));
        }

        public static Promise<UniRx.Unit> Cancel(LocationMatchingProposalModel proposal)
        {
            var param = new WWWForm();
            param.AddField("from_avatar_id", proposal.FromAvatarId);
            param.AddField("to_avatar_id", proposal.ToAvatarId);
            return Delete(path + "/cancel", param).AsUnit();
        }

        public static Promise<bool> Retry(LocationMatchingProposalModel proposal, bool isUseCrystal)
        {
            var param = new WWWForm();
            param.AddField("from_avatar_id", proposal.FromAvatarId);
            param.AddField("to_avatar_id", proposal.ToAvatarId);
            // use_crystal is sent only when crystals are used; otherwise the field is left out
            // entirely.
            if (isUseCrystal)
            {
                param.AddField("use_crystal", isUseCrystal ? "true" : "false");
            }
            // Resolves to the server's result flag rather than to the whole Result object.
            return Patch<Result>(path + "/retry", param).Select(d => d.result);
        }
    }
}

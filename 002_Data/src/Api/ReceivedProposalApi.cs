/*
 * Wraps the received-proposal endpoints for one avatar acting as the recipient. Each method fills
 * the {0} slot of basePath with the recipient avatar's id, builds a WWWForm when needed and passes
 * it to a ServerApi call, returning that promise. FriendsFor also maps the reply into FriendModel
 * objects. The methods hold no state and can be called in any order.
 */
using System.Collections.Generic;
using System.Linq;
using Data;
using UniRx;
using UnityEngine;
using UniRx.Async.Triggers;
using UniPromise;

namespace Api
{
  public class ReceivedProposalApi : ServerApi
  {
    /// <summary>
    /// {0} is a format slot, filled by string.Format after any suffix is appended.
    /// </summary>
    static readonly string basePath = "/api/avatars/{0}/received_proposals";

    public static UniPromise.Promise<List<FriendModel>> FriendsFor(AvatarModel toAvatar)
    {
      // For example, id 42 gives "/api/avatars/42/received_proposals/friends".
      var path = string.Format(basePath + "/friends", toAvatar.id.Value);
      // Each Friend record becomes a FriendModel, in the order the server returned them.
      return ServerApi.Get<Friend[]>(path, null).Select(l => l.Select(d => new FriendModel(d)).ToList());
    }

    public static UniPromise.Promise<ProposalModel> Accept(ProposalModel proposal)
    {
      // Format runs after MakePath, so the placeholder in basePath must survive MakePath to be
      // filled with toAvatarId.
      var path = string.Format(ServerApi.MakePath(basePath, "accept"), proposal.toAvatarId);
      var param = new WWWForm();
      param.AddField("from_avatar_id", proposal.fromAvatarId);

      return ServerApi.Patch<ProposalModel>(path, param);
    }

    public static UniPromise.Promise<ProposalResultPoint> Reject(ProposalModel proposal, int? mstRejectMessageId)
    {
      var path = string.Format(ServerApi.MakePath(basePath, "reject"), proposal.toAvatarId);
      var param = new WWWForm();
      param.AddField("from_avatar_id", proposal.fromAvatarId);

      // The reject message id is optional; when it is null the field is left out of the form.
      if (mstRejectMessageId != null)
      {
        param.AddField("mst_proposal_reject_message_id", mstRejectMessageId.Value);
      }

      return ServerApi.Patch<ProposalResultPoint>(path, param);
    }

    public static UniPromise.Promise<ProposalResultPoint> RejectAll(
      ProposalModel proposal,
      List<int> fromAvatarIds,
      int? mstRejectMessageId)
    {
      var path = string.Format(ServerApi.MakePath(basePath, "reject"), proposal.toAvatarId);
      var param = new WWWForm();
      // This uses the same reject endpoint as Reject, but sends one from_avatar_ids[] field per
      // sender instead of a single from_avatar_id. An empty list sends none, and proposal only
      // supplies the recipient id for the path.
      fromAvatarIds.ForEach(id => param.AddField("from_avatar_ids[]", id));

      if (mstRejectMessageId != null)
      {
        param.AddField("mst_proposal_reject_message_id", mstRejectMessageId.Value);
      }

      return ServerApi.Patch<ProposalResultPoint>(path, param);
    }

    public static UniPromise.Promise<UniRx.Unit> ReceivedWedded(ProposalModel proposal)
    {
      var path = string.Format(ServerApi.MakePath(basePath, "wedded"), proposal.toAvatarId);
      // The response body is dropped to Unit, so callers only learn that the call completed.
      return ServerApi.Delete(path, null).AsUnit();
    }
  }
}

/*
 * Client calls for a proposal an avatar has sent: creating it, cancelling, cheering up, marking it
 * wedded and retrying. Paths are built with MakePath from /api/avatars, the sender id and
 * sent_proposal. Because of this, every call after Create reads fromAvatarId from the proposal.
 */
using Data;
using UniRx;
using UnityEngine;
using UniRx.Async.Triggers;
using UniPromise;

public class SentProposalApi : ServerApi
{
  static readonly string basePath = "/api/avatars";

  public static UniPromise.Promise<ProposalModel> Create(
    int fromAvatarId, int toAvatarId, ProposalModel.Approach approach)
  {
    // Arranged maps to "arranged"; every other Approach value becomes "direct".
    var stringApproach = (approach == ProposalModel.Approach.Arranged) ? "arranged" : "direct";
    var param = new WWWForm();
    param.AddField("to_avatar_id", toAvatarId);
    param.AddField("approach", stringApproach);

    // The sender id goes in the path and the recipient goes in the form.
    var path = ServerApi.MakePath(basePath, fromAvatarId, "sent_proposal");
    return ServerApi.Post<ProposalModel>(path, param);
  }

  public static UniPromise.Promise<UniRx.Unit> Cancel(ProposalModel proposal, bool isUseCrystal)
  {
    var param = new WWWForm();
    // Inside this guard the added value is always "true", and false sends an empty form.
    if (isUseCrystal) param.AddField("use_crystal", isUseCrystal ? "true" : "false");
    return ServerApi.Delete(ServerApi.MakePath(basePath, proposal.fromAvatarId, "sent_proposal", "cancel"), param).AsUnit();
  }

  public static UniPromise.Promise<ProposalResultPoint> CheerUp(ProposalModel proposal)
  {
    // Takes no form and returns the ProposalResultPoint from the reply.
    return ServerApi.Delete<ProposalResultPoint>(
      ServerApi.MakePath(basePath, proposal.fromAvatarId, "sent_proposal", "cheer_up"));
  }

  public static UniPromise.Promise<UniRx.Unit> Wedded(ProposalModel proposal)
  {
    // No form is sent, and the reply is dropped to Unit.
    return ServerApi.Delete(ServerApi.MakePath(basePath, proposal.fromAvatarId, "sent_proposal", "wedded")).AsUnit();
  }

  public static UniPromise.Promise<Data.Result> Retry(ProposalModel proposal, bool isUseCrystal)
  {
    var param = new WWWForm();
    // As in Cancel, use_crystal is present only when true.
    if (isUseCrystal) param.AddField("use_crystal", isUseCrystal ? "true" : "false");
    return ServerApi.Patch<Data.Result>(ServerApi.MakePath(basePath, proposal.fromAvatarId, "sent_proposal", "retry"), param);
  }
}

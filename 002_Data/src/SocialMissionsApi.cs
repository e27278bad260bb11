/*
 * Reads completed social missions and marks one mission complete. Complete returns the raw
 * HTTPResponse promise rather than Unit or a parsed type.
 */
using Data;
using ZaldeTia;
using UnityEngine;
using UniRx;
using UniRx.Async.Triggers;
using UniPromise;

public class SocialMissionsApi : ServerApi
{
  static readonly string BasePath = "/api/social_mission";
  static readonly string CompleteMissionPath = "/completed_missions";
  static readonly string CompetePath = "/complete";

  public static Promise<CompletedSocialMissionResponse> CompletedMission()
  {
    // Paths are joined by plain concatenation, giving "/api/social_mission/completed_missions".
    return ServerApi.Get<CompletedSocialMissionResponse>(BasePath + CompleteMissionPath);
  }

  public static Promise<HTTPResponse> Complete(int mstMissionId)
  {
    var wwwForm = new WWWForm();
    wwwForm.AddField("mst_mission_id", mstMissionId);
    // Sends to "/api/social_mission/complete".
    return ServerApi.Patch(BasePath + CompetePath, wwwForm);
  }
}

/*
 * Fetches account codes from the setting endpoints. LinkingCode stores its reply in the shared
 * ModelChangeData.LinkingData instead of returning it, while InvitationCode hands its one value
 * back through the promise.
 */
using Data;
using UniRx;
using UnityEngine;
using UniRx.Async.Triggers;
using UniPromise;
using System.Collections.Generic;

namespace Api
{
  public class SettingApi : ServerApi
  {
    static readonly string basePath = "/api/setting";

    public static UniPromise.Promise<UniRx.Unit> LinkingCode()
    {
      var result = ServerApi.Get<Dictionary<string, string>>(basePath + "/linking_code", null);
      // Both keys must be present, because a missing key makes the Dictionary indexer throw inside
      // this callback.
      result.Done(d =>
      {
        ModelChangeData.LinkingData.changeCode = d["linkingCode"];
        ModelChangeData.LinkingData.passCode = d["passCode"];
      });

      return result.AsUnit();
    }

    public static UniPromise.Promise<string> InvitationCode()
    {
      var result = ServerApi.Get<Dictionary<string, string>>(basePath + "/invitation_code", null);

      // A reply without invitationCode throws KeyNotFoundException in this mapping.
      return result.Select(d => d["invitationCode"]);
    }
  }
}

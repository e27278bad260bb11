/*
 * Sends a praisable flag update to the sub status endpoint.
 */
using Data;
using UnityEngine;
using UniRx;
using UniRx.Async.Triggers;
using UniPromise;

namespace Api
{
  public class SubStatusApi : ServerApi
  {
    static readonly string path = "/api/sub_status";

    public static UniPromise.Promise<UniRx.Unit> Update(bool changedPraisable)
    {
      var param = new WWWForm();

      // The field is added only when the flag is true, so false sends an empty form.
      if (changedPraisable)
      {
        // bool.ToString() gives "True".
        param.AddField("praisable", changedPraisable.ToString());
      }

      return ServerApi.Patch(path, param).AsUnit();
    }
  }
}

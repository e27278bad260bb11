/*
 * Lists and creates tapped lands. Create and CreateByCrystal send the same land_id form and differ
 * only in path; each returns the server's TappedLand.
 */
using System.Collections.Generic;
using Data;
using UnityEngine;
using UniRx;
using UniRx.Async.Triggers;
using UniPromise;

namespace Api
{
  public class TappedLandApi : ServerApi
  {
    static readonly string path = "/api/lands";

    public static UniPromise.Promise<List<TappedLand>> Index()
    {
      // The list comes back as the server sends it, with no mapping.
      return ServerApi.Get<List<TappedLand>>(path, null);
    }

    public static UniPromise.Promise<TappedLand> Create(int landId)
    {
      var param = new WWWForm();
      param.AddField("land_id", landId);

      return ServerApi.Post<TappedLand>(path, param);
    }

    public static UniPromise.Promise<TappedLand> CreateByCrystal(int landId)
    {
      var param = new WWWForm();
      param.AddField("land_id", landId);

      // Sends the same form as Create, to create_by_crystal.
      return ServerApi.Post<TappedLand>(path + "/create_by_crystal", param);
    }
  }
}

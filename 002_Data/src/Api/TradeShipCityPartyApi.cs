/*
 * Client calls for the city party: fetching candidates for an avatar, proposing to a candidate
 * identified by hash code through one of three paths, and rejecting the candidate set.
 */
using Data;
using Model;
using UnityEngine;
using UniRx;
using UniRx.Async.Triggers;
using UniPromise;

namespace Api
{
  public class TradeShipCityPartyApi : ServerApi
  {
    static readonly string BasePath = "/api/trade_ship/city_party";

    public static UniPromise.Promise<CityPartyCandidatesReward> Candidates(int avatarId, int age, bool withCrystal)
    {
      var param = new WWWForm();
      // avatar_id and age are always sent, and with_crystal only when true.
      param.AddField("avatar_id", avatarId);
      param.AddField("age", age);

      if (withCrystal)
      {
        param.AddField("with_crystal", "true");
      }

      // Returns the candidate and reward data together as one CityPartyCandidatesReward.
      return ServerApi.Get<CityPartyCandidatesReward>(BasePath + "/candidates", param);
    }

    public static UniPromise.Promise<AvatarModel> Propose(string hashCode)
    {
      var param = new WWWForm();
      param.AddField("hash_code", hashCode);

      // The three propose calls send the same hash_code form and differ only in path, each
      // returning the resulting AvatarModel.
      return ServerApi.Post<AvatarModel>(BasePath + "/propose", param);
    }

    public static UniPromise.Promise<AvatarModel> ProposeWithCrystal(string hashCode)
    {
      var param = new WWWForm();
      param.AddField("hash_code", hashCode);

      return ServerApi.Post<AvatarModel>(BasePath + "/propose_with_crystal", param);
    }

    public static UniPromise.Promise<AvatarModel> ProposeWithRing(string hashCode)
    {
      var param = new WWWForm();
      param.AddField("hash_code", hashCode);

      return ServerApi.Post<AvatarModel>(BasePath + "/propose_with_ring", param);
    }

    public static UniPromise.Promise<UniRx.Unit> RejectCandidates()
    {
      // No form is sent, and the reply is dropped to Unit.
      return ServerApi.Patch(BasePath + "/reject_candidates").AsUnit();
    }
  }
}

/*
 * Adds and removes avatar containers on the trade ship in one request and returns the resulting
 * container list.
 */
using System.Collections.Generic;
using Data;
using UnityEngine;
using UniRx;
using UniRx.Async.Triggers;
using UniPromise;

namespace Api
{
  public class TradeShipAvatarContainerApi : ServerApi
  {
    static readonly string basePath = "/api/trade_ship/avatar_containers";

    public static UniPromise.Promise<List<TradeShipAvatarContainer>> Edit(List<TradeShipAvatarContainer> addContainers, List<int> removeContainerIds)
    {
      var param = new WWWForm();
      // Added containers use indexed keys. For example, two containers with the second as captain
      // give add_containers[0][avatar_id], add_containers[1][is_captain] and
      // add_containers[1][avatar_id].
      for (int i = 0; i < addContainers.Count; i++)
      {
        var container = addContainers[i];
        // is_captain is written only for captains.
        if (container.isCaptain) param.AddField($"add_containers[{i}][is_captain]", "true");
        param.AddField($"add_containers[{i}][avatar_id]", container.avatarId);
      }

      // Removals are a plain repeated array; an empty list sends none.
      removeContainerIds.ForEach(id => param.AddField($"remove_container_ids[]", id));

      return ServerApi.Patch<List<TradeShipAvatarContainer>>(basePath + "/edit", param);
    }
  }
}

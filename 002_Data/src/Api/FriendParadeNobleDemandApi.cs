/*
 * Pages through friend parade noble demands and delivers an amount toward one demand. Both calls
 * return the raw Data types, and Deliver yields the demand as the server returns it.
 */
using UnityEngine;
using UniPromise;
using Data;

namespace Api
{
    public class FriendParadeNobleDemandApi : ServerApi
    {
        private static readonly string basePath = "/api/friend_parade_noble_demands";

        public static Promise<Pager<FriendParadeNobleDemand>> Index(int page)
        {
            var param = new WWWForm();
            param.AddField("page", page);
            return ServerApi.Get<Pager<FriendParadeNobleDemand>>(basePath, param);
        }

        public static Promise<FriendParadeNobleDemand> Deliver(FriendParadeNobleDemandModel nobleDemand, int amount)
        {
            var path = basePath + "/" + nobleDemand.Id + "/deliver";
            var param = new WWWForm();
            // Each of the item, costume and costume color ids is sent only when the demand has it
            // set. The amount is sent in every case.
            if (nobleDemand.MstItem != null)
                param.AddField("mst_item_id", nobleDemand.MstItem.Id);
            if (nobleDemand.MstCostume != null)
                param.AddField("mst_costume_id", nobleDemand.MstCostume.Id);
            if (nobleDemand.MstCostumeColor != null)
                param.AddField("mst_costume_color_id", nobleDemand.MstCostumeColor.Id);
            param.AddField("amount", amount);
            return ServerApi.Patch<FriendParadeNobleDemand>(path, param);
        }
    }
}

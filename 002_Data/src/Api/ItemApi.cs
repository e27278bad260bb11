/*
 * Posts a vend request for one master item and amount, resolving to Unit so callers only learn
 * whether it succeeded.
 */
using Data;
using Model;
using UniPromise;
using UniRx;
using UnityEngine;

namespace Api
{
    public class ItemApi : ServerApi
    {
        readonly static string path = "/api/items";

        public ItemApi()
        {
        }

        public static Promise<Unit> Vend(Model.MstItem mstItem, int requireAmount, int? mstFacilityId)
        {
            var param = new WWWForm();
            param.AddField("mst_item_id", mstItem.Id);
            param.AddField("amount", requireAmount);
            // The facility id is optional; when it is null, no mst_facility_id field is sent at
            // all.
            if (mstFacilityId != null)
            {
                param.AddField("mst_facility_id", mstFacilityId.Value);
            }

            return Post($"{path}/vend", param).AsUnit();
        }
    }
}

/*
 * Donates a given amount of one costume in one colour with a single POST. The master costume id,
 * colour id and amount go in the form, and the reply is parsed as a CostumeDonationModel.
 */
using UniPromise;
using UnityEngine;

namespace Api
{
    public class CostumeDonationApi : ServerApi
    {
        private static readonly string basePath = "/api/costume_donations";

        // POST /api/costume_donations
        public static Promise<CostumeDonationModel> Donate(
            int mstCostumeId,
            int mstCostumeColorId,
            int amount
        )
        {
            WWWForm payload = new WWWForm();
            payload.AddField("mst_costume_id", mstCostumeId);
            payload.AddField("mst_costume_color_id", mstCostumeColorId);
            payload.AddField("amount", amount);
            // The POST goes straight to the base path, with no action segment.
            return Post<CostumeDonationModel>(basePath, payload);
        }
    }
}

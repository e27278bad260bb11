/*
 * Spins an operation roulette by posting its id to /play and returns the list of results.
 */
using System.Collections.Generic;

using UnityEngine;
using UniRx;
using UniPromise;

namespace Api
{
    public class OprRouletteApi : ServerApi
    {
        static readonly string path = "/api/roulette";

        /// <summary>
        /// 運営ルーレットを回す
        /// </summary>
        public static Promise<List<OprRoulette.Result>> Play(OprRoulette oprRoulette, bool isMultiple = false)
        {
            var param = new WWWForm();
            param.AddField("id", oprRoulette.id);

            // The sale fields are added only while the sale is active and the user has not yet
            // played it. is_multiple is sent only inside that case, so isMultiple has no effect on
            // a spin without a sale.
            if (oprRoulette.IsSaleActive && !Game.User.IsPlayedRouletteSale(oprRoulette))
            {
                param.AddField("opr_roulette_sale_id", oprRoulette.Sale.id);
                if (isMultiple) param.AddField("is_multiple", 1);
            }

            return Post<List<OprRoulette.Result>>(path + "/play", param);
        }
    }
}

/*
 * Fetches operation data. UpdateSale fetches it again but keeps the roulettes currently held in
 * Game.Opr when the new response carries none.
 */
using UnityEngine;
using UniRx;
using UniPromise;

namespace Api
{
    public class OprApi : ServerApi
    {
        static readonly string path = "/api/operation_data";

        /// <summary>
        /// 運営Mstデータを取得
        /// </summary>
        public static Promise<Model.Opr> Load()
        {
            return Get<Model.Opr>(path);
        }

        public static Promise<Model.Opr> UpdateSale()
        {
            return Get<Model.Opr>(path)
                .Select(data =>
                    {
                        // If Game.Opr holds roulettes and the new response has null roulettes, the
                        // held list is put into the response. A response that carries its own
                        // roulettes is returned unchanged.
                        if (Game.Opr.roulettes != null && data.roulettes == null)
                        data.roulettes = Game.Opr.roulettes;
                        return data;
                    });
        }
    }
}

/*
 * Queries and draws lucky bags for one event entry, sending its id as evt_lucky_bag_id; Lineups
 * reads the contents with GET and Draw claims rewards with POST, resolving to a list of results.
 */
using System.Collections.Generic;
using Data;
using UniPromise;
using UnityEngine;

namespace Api
{
    public class LuckyBagApi : ServerApi
    {
        public LuckyBagApi()
        {
        }

        public static readonly string path = "/api/lucky_bags";
        
        /// <summary>
        /// おみくじ詳細情報を返す
        /// </summary>
        public static Promise<List<LuckyBagLineup>> Lineups(EvtLuckyBag evtLuckyBag)
        {
            var form = new WWWForm();
            form.AddField("evt_lucky_bag_id", evtLuckyBag.id);
            return Get<List<LuckyBagLineup>>(path + "/lineups", form);
        }

        /// <summary>
        /// おみくじを引いて報酬を受け取る
        /// 既に引いたことがあったり規定回数に達していると失敗する
        /// </summary>
        public static Promise<List<LuckyBagResult>> Draw(EvtLuckyBag evtLuckyBag)
        {
            var form = new WWWForm();
            form.AddField("evt_lucky_bag_id", evtLuckyBag.id);
            // Builds the same form as Lineups but posts it to the draw endpoint.
            return Post<List<LuckyBagResult>>(path + "/draw", form);
        }
    }
}

/*
 * Loads harbor state and sends ship and trade actions. Every method except Load parses the reply
 * into the private Operational struct and hands back only its operationalAt time.
 */
using UnityEngine;
using UniPromise;
using JsonData = Data;

namespace Api
{
    public class HarborApi : ServerApi
    {
        private static readonly string path = "/api/harbor";

        public static Promise<JsonData.Harbor> Load()
        {
            return ServerApi.Get<JsonData.Harbor>(path);
        }

        /// <summary>
        /// Holds just the operationalAt field read from the reply.
        /// </summary>
        private struct Operational
        {
            public GameTime operationalAt;
        }

        public static Promise<GameTime> ShipForceLeave()
        {
            // string.Format builds /api/harbor/ship/force_leave here and
            // /api/harbor/ship/force_enter below.
            return ServerApi.Patch<Operational>(string.Format("{0}/{1}/{2}", path, "ship", "force_leave")).Select((d) => d.operationalAt);
        }

        public static Promise<GameTime> ShipForceEnter()
        {
            return ServerApi.Patch<Operational>(string.Format("{0}/{1}/{2}", path, "ship", "force_enter")).Select((d) => d.operationalAt);
        }

        public static Promise<GameTime> Trade(CostumePatternLineupModel lineup)
        {
            var param = new WWWForm();
            param.AddField("costume_pattern_lineup_id", lineup.id.Value);
            // The crystal variant below differs only by posting to trade_by_crystal.
            return ServerApi.Post<Operational>(string.Format("{0}/{1}", path, "trade"), param).Select((d) => d.operationalAt);
        }

        public static Promise<GameTime> TradeByCrystal(CostumePatternLineupModel lineup)
        {
            var param = new WWWForm();
            param.AddField("costume_pattern_lineup_id", lineup.id.Value);
            return ServerApi.Post<Operational>(string.Format("{0}/{1}", path, "trade_by_crystal"), param).Select((d) => d.operationalAt);
        }

        /// <summary>
        /// The event trades hit the same trade and trade_by_crystal endpoints as Trade and
        /// TradeByCrystal. They send the lineup's mst_item_id in place of
        /// costume_pattern_lineup_id, so MstItem must be set.
        /// </summary>
        public static Promise<GameTime> EvtTrade(CostumePatternLineupModel lineup)
        {
            var param = new WWWForm();
            param.AddField("mst_item_id", lineup.MstItem.Id);
            return ServerApi.Post<Operational>(string.Format("{0}/{1}", path, "trade"), param).Select((d) => d.operationalAt);
        }

        public static Promise<GameTime> EvtTradeByCrystal(CostumePatternLineupModel lineup)
        {
            var param = new WWWForm();
            param.AddField("mst_item_id", lineup.MstItem.Id);
            return ServerApi.Post<Operational>(string.Format("{0}/{1}", path, "trade_by_crystal"), param).Select((d) => d.operationalAt);
        }
    }
}

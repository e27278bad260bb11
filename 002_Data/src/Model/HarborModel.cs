/*
 * Tracks a harbor's ship schedule and the costume-pattern lineups it offers. The schedule anchor
 * is the facility model's operationalAt, which Update, the trades and the forced leave and enter
 * calls overwrite from server replies. IsLeaving, LeaveTime and EntryTime derive the current phase
 * from that anchor and GameTime.Now, using a repeating nine-hour cycle. Update also replaces the
 * event lineup and rebuilds Lineups.
 */
using System;
using System.Collections.Generic;
using UniPromise;

namespace Model
{
	public class HarborModel
	{
        const int STAY_SPAN_HOUR = 8;
        const int LEAVE_SPAN_HOUR = 1;
        /// <summary>
        /// One full cycle lasts nine hours, and elapsed time since OperationalAt is reduced modulo
        /// this length.
        /// </summary>
        const int SHIP_SPAN_HOUR = STAY_SPAN_HOUR + LEAVE_SPAN_HOUR;

        FacilityModel model;
        EvtCostumePatternLineup evt;

        public HarborModel(FacilityModel model, EvtCostumePatternLineup evt)
        {
            this.model = model;
            this.evt = evt;
            this.Lineups = new List<CostumePatternLineupModel>();
        }

        public GameTime OperationalAt
        {
            get
            {
                return model.operationalAt.Value;
            }
        }

        public EvtCostumePatternLineup Evt
        {
            get
            {
                return evt;
            }
        }

        public List<CostumePatternLineupModel> Lineups { get; private set; }

        public Promise<HarborModel> Update()
        {
            return Api.HarborApi.Load().Select(data => {
                model.operationalAt = data.operationalAt;
                evt = data.evtCostumePatternLineup;

                Lineups = new List<CostumePatternLineupModel>();

                // イベント限定の商品を追加
                Lineups.AddRange(data.costumePatternLineupsForEvt);

                // その他の商品をソートして追加
                List<CostumePatternLineupModel> otherLineups = new List<CostumePatternLineupModel>(data.costumePatternLineups);
                // Sorts ascending by master item ID, and entries with equal IDs may come out in
                // any order. Event lineups stay first, in the server's order.
                otherLineups.Sort((CostumePatternLineupModel l, CostumePatternLineupModel r) =>
                {
                    return l.mstItemId - r.mstItemId;
                });
                Lineups.AddRange(otherLineups);

                return this;
            });
        }

        // ハーバー出港判定に関して使用
        //  入港から 8時間は停泊
        //  その後 1時間が出港時間
        public bool IsCampaign
        {
            get
            {
                return evt != null && evt.IsCampaign;
            }
        }

        public bool IsLeaving
        {
            get
            {
                // Before the anchor time, the ship counts as leaving. Example: 17.5 hours after
                // OperationalAt, 17.5 % 9 = 8.5, which is at least 8, so the ship is leaving. At
                // 20.5 hours the remainder is 2.5, so it is staying.
                if (GameTime.Now < OperationalAt) return true;

                var diff = GameTime.Now - OperationalAt;
                return (double)STAY_SPAN_HOUR <= diff.TotalHours % SHIP_SPAN_HOUR;
            }
        }

        // [メモ] 出港時刻
        public GameTime LeaveTime()
        {
            var diff = GameTime.Now - OperationalAt;
            // This is the time left in the stay phase: 2.5 hours into a cycle gives 5.5 hours from
            // now. During the leaving hour the value is negative, so the returned time is already
            // past.
            var t = TimeSpan.FromHours(STAY_SPAN_HOUR) - TimeSpan.FromHours(diff.TotalHours % SHIP_SPAN_HOUR);
            return GameTime.Now + t;
        }

        // [メモ] 入港時刻
        public GameTime EntryTime()
        {
            if (GameTime.Now < OperationalAt) return OperationalAt;

            var diff = GameTime.Now - OperationalAt;
            // This is the time until the next cycle starts: 2.5 hours into a cycle, the next entry
            // is 6.5 hours from now.
            var t = TimeSpan.FromHours((double)SHIP_SPAN_HOUR - diff.TotalHours % SHIP_SPAN_HOUR);
            return GameTime.Now + t;
        }

        public Promise<GameTime> Trade(CostumePatternLineupModel lineup)
        {
            // The callback parameter named OperationalAt is the new time from the server, not the
            // property, and it becomes the new schedule anchor.
            return lineup.Trade().Done(OperationalAt =>
            {
                model.operationalAt = OperationalAt;
            });
        }

        public Promise<GameTime> TradeByCrystal(CostumePatternLineupModel lineup)
        {
            return lineup.TradeByCrystal().Done(OperationalAt =>
            {
                model.operationalAt = OperationalAt;
            });
        }

        public Promise<GameTime> ShipForceLeave()
        {
            return Api.HarborApi.ShipForceLeave().Done(operationalAt =>
            {
                model.operationalAt = operationalAt;
            });
        }

        public Promise<GameTime> ShipForceEnter()
        {
            return Api.HarborApi.ShipForceEnter().Done(operationalAt =>
            {
                model.operationalAt = operationalAt;
            });
        }
    }
}

/*
 * Read-only wrapper around Data.GameConfig. Each property returns the matching data field, and
 * nested sections are returned as the data objects themselves.
 */
using UnityEngine;
using Data;

namespace Model
{
    public class GameConfig
    {

        private Data.GameConfig data;

        public GameConfig(Data.GameConfig data)
        {
            this.data = data;
        }

        public int GameYear { get { return data.gameYear; } }

        public int AdoptionInterval { get { return data.adoptionInterval; } }

        public int PollingInterval { get { return data.pollingInterval; } }

        public int SceneReloadTriggerSpan { get { return data.sceneReloadTriggerSpan; } }

        public int VideoRewardDailyMax { get { return data.videoRewardDailyMax; } }

        public Data.GameConfig.Price Price { get { return data.price; } }

        public Data.GameConfig.TutorPrice TutorPrice { get { return data.tutorPrice; } }

        public Data.GameConfig.University University { get { return data.university; } }

        public Data.GameConfig.HouseBonusExpansion HouseBonusExpansion { get { return data.houseBonusExpansion; } }

        public Data.GameConfig.NpcSpouseSchedule NpcSpouseSchedule { get { return data.npcSpouseSchedule; } }

        public Data.GameConfig.UrlProposal UrlProposal { get { return data.urlProposal; } }

        /// <summary>
        /// Ignores the data: computed on each read as current game time plus 100 years, so it moves
        /// forward with GameTime.Now.
        /// </summary>
        public global::GameTime BuyStopTime { get { return global::GameTime.Now.AddYears(100); } }
    }
}

/*
 * Wraps a rank-up reward row, with its item ID and count, and lists the rewards for one rank level
 * from the shared master list.
 */
using System.Collections.Generic;

namespace Model
{
    public class MstRankupReward
    {
        Data.MstRankupReward data;


        public MstRankupReward(Data.MstRankupReward data)
        {
            this.data = data;
        }

        /// <summary>
        /// 報酬のアイテムID
        /// </summary>
        public int mstItemId {
            get {
                return this.data.mstItemId;
            }
        }

        /// <summary>
        /// 報酬の個数
        /// </summary>
        public int amount {
            get {
                return this.data.amount;
            }
        }

        /// <summary>
        /// ランクで探してそのランクの報酬をすべてリストにして返す
        /// </summary>
        /// <returns>ランクが該当しているMstRankupReward</returns>
        /// <param name="rank">MstRankupReward.rank</param>
        public static List<MstRankupReward> FindAllByRank(int rank)
        {
            // Filters on the stored rankLevel with exact equality, so rewards from lower ranks are
            // not included; each call returns a new list.
            return Game.Mst.RankupRewards.FindAll(r => r.data.rankLevel == rank);
        }
    }
}

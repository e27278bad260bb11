/*
 * Wraps a level-up reward row, with its item ID and count. It provides lookups over the shared
 * master list: the rewards for one level, and whether an item was granted at or below a given
 * level.
 */
using System.Collections.Generic;


namespace Model
{
    public class MstLevelupReward
    {
        Data.MstLevelupReward data;

        public MstLevelupReward(Data.MstLevelupReward data)
        {
            this.data = data;
        }

        /// <summary>
        /// アイテムID
        /// </summary>
        public int MstItemId
        {
            get
            {
                return data.mstItemId;
            }
        }

        /// <summary>
        /// 個数
        /// </summary>
        public int Amount
        {
            get
            {
                return data.amount;
            }
        }

        /// <summary>
        /// レベルで探して該当する物を全てリストにして返す
        /// </summary>
        /// <returns>レベル指定で該当する MstLevelupReward のリスト</returns>
        /// <param name="level">MstLevelupReward.Level</param>
        public static List<MstLevelupReward> FindAllByLevel(int level)
        {
            // Filters on the record's level directly because this class exposes no level property.
            return Game.Mst.LevelupRewards.FindAll(l => l.data.level == level);
        }

        /// <summary>
        /// 過去に報酬を受け取ったかを判定
        /// </summary>
        /// <returns><c>true</c>受け取っている<c>false</c>受け取っていない</returns>
        /// <param name="level">判定するレベル</param>
        /// <param name="mstItemId">判定するアイテムID</param>
        public static bool CheckRewarded(int level, int mstItemId)
        {
            bool result = false;
            // Gathers every reward at the given level or below, so rewards from earlier level-ups
            // count as already received.
            List<MstLevelupReward> masters = Game.Mst.LevelupRewards.FindAll(r => {
                return r.data.level <= level;
            });
            // Returns true on the first reward whose item matches. Example: checking level 5 for
            // item 10, a level-3 reward of item 10 gives true. With no matching row, result stays
            // false.
            foreach (MstLevelupReward master in masters) {
                if (master.MstItemId == mstItemId) {
                    result = true;
                    break;
                }
            }
            return result;
        }
    }
}

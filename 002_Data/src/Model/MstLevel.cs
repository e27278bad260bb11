/*
 * Wraps one player-level master row and links it to that level's unlock displays and rewards by
 * level number. Lookups search the shared master list held under Game.Mst, so that list must be
 * loaded before any static method or list property is used.
 */
using System.Collections.Generic;


namespace Model
{
    public class MstLevel
    {
        
        Data.MstLevel data;
        
        public MstLevel(Data.MstLevel data)
        {
            this.data = data;
        }

        /// <summary>
        /// レベル
        /// </summary>
        public int Level
        {
            get
            {
                return data.level;
            }
        }

        /// <summary>
        /// 次のレベルに上がるに必要な熟練度。実際のデータは-1下げている
        /// </summary>
        public int ExpPoint
        {
            get
            {
                // The stored value is one lower than the real requirement, so one is added back: a
                // stored 99 reads as 100.
                return data.expPoint + 1;
            }
        }

        public static MstLevel FindByLevel(int level)
        {
            return Game.Mst.Levels.Find(l => l.Level == level);
        }

        /// <summary>
        /// 指定された熟練度を超えているレベルを取得する
        /// </summary>
        /// <returns>指定熟練ポイントを超えているレベルのうち、最初に該当した物</returns>
        /// <param name="expPoint">指定熟練ポイント</param>
        public static MstLevel LevelForExpPoint(int expPoint)
        {
            // Compares the raw stored value, not ExpPoint. This means it matches when ExpPoint >
            // expPoint: with a stored 99 (ExpPoint 100), 99 matches but 100 does not. The first
            // match depends on the list's order.
            return Game.Mst.Levels.Find(lv => lv.data.expPoint >= expPoint);
        }
        
        /// <summary>
        /// アクティベーションアイテムのリスト
        /// </summary>
        /// <value>The levelup activation.</value>
        public List<MstLevelupActivation> LevelupActivation {
            get {
                // Each read runs a new search over the master list and returns a new list.
                return MstLevelupActivation.FindAllByLevel(this.Level);
            }
        }
        
        /// <summary>
        /// 報償アイテムのリスト
        /// </summary>
        /// <value>The levelup reward.</value>
        public List<MstLevelupReward> LevelupReward {
            get {
                return MstLevelupReward.FindAllByLevel(this.Level);
            }
        }
    }
}

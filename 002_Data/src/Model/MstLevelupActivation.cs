/*
 * Wraps a level-up unlock display row, with its level, image path, optional quantity and "new"
 * flag. The static FindAllByLevel filters the shared master list by level;
 * MstLevel.LevelupActivation relies on it.
 */
using System.Collections.Generic;


namespace Model
{
    public class MstLevelupActivation
    {
        Data.MstLevelupActivation data;


        public MstLevelupActivation(Data.MstLevelupActivation data)
        {
            this.data = data;
        }

        /// <summary>
        /// 該当レベル
        /// </summary>
        public int level
        {
            get
            {
                return data.level;
            }
        }

        /// <summary>
        /// アクテイベートされた画像
        /// </summary>
        public string ImagePath
        {
            get
            {
                return data.imagePath;
            }
        }

        /// <summary>
        /// 該当している個数などの数量
        /// </summary>
        /// <value>The amount.</value>
        public int? Amount
        {
            get
            {
                // Null when the row carries no quantity; callers must handle a missing value.
                return data.amount;
            }
        }

        /// <summary>
        /// New判定追加
        /// </summary>
        /// <value><c>true</c> if new icon; otherwise, <c>false</c>.</value>
        public bool NewIcon
        {
            get
            {
                return data.newIcon;
            }
        }

        /// <summary>
        /// レベルで検索する
        /// </summary>
        /// <returns>指定レベルのMstLevelupActivationリスト</returns>
        /// <param name="level">検索レベル</param>
        public static List<MstLevelupActivation> FindAllByLevel(int level)
        {
            // Matches on exact level equality only, so unlocks from lower levels are not included.
            // Returns a new list on every call.
            return Game.Mst.LevelupActivations.FindAll(l => l.level == level);
        }
    }
}

/*
 * Wraps a rank-up unlock row, with its rank level, image path, optional facility and optional
 * quantity. The static FindAllByRank filters the shared master list by rank level, and
 * MstRank.RankupActivations uses it. OrderBoardUnlockRank does not read master data at all: it
 * answers from a fixed table built into this class, so changing which rank opens an order-board
 * slot means editing that table.
 */
using System.Collections.Generic;

namespace Model
{
    public class MstRankupActivation
    {
        Data.MstRankupActivation data;
            

        public MstRankupActivation(Data.MstRankupActivation data)
        {
            this.data = data;
        }

        /// <summary>
        /// アクティベーションが開始されたランク
        /// </summary>
        public int RankLevel {
            get {
                return this.data.rankLevel;
            }
        }

        /// <summary>
        /// アクテイベートされた物の画像パス
        /// </summary>
        public string ImagePath {
            get {
                return this.data.imagePath;
            }
        }

        /// <summary>
        /// 開放される施設
        /// </summary>
        public int? MstFacilityId {
            // Null when the row unlocks no facility; Amount is likewise nullable.
            get {
                return this.data.mstFacilityId;
            }
        }

        /// <summary>
        /// どの程度の数量が変化しているか
        /// </summary>
        /// <value>The amount.</value>
        public int? Amount {
            get {
                return this.data.amount;
            }
        }

        /// <summary>
        /// ランクで検索する
        /// </summary>
        /// <returns>The by rank.</returns>
        /// <param name="rank">Rank.</param>
        public static List<MstRankupActivation> FindAllByRank(int rank)
        {
            // Exact rank-level match; unlocks from lower ranks are not included. Returns a new
            // list on each call.
            return Game.Mst.RankupActivations.FindAll(r => r.RankLevel == rank);
        }

        /// <summary>
        /// 依頼ボードのｲﾝﾃﾞｸｽが開放に必要とするランクを取得する
        /// </summary>
        /// <returns>The board unlock rank.</returns>
        /// <param name="orderItemIndex">Order item index.</param>
        public static MstRank.Categories? OrderBoardUnlockRank(int orderItemIndex)
        {
            // A negative index or an index missing from the table returns null rather than
            // throwing, so callers must treat null as "no rule for this slot".
            if (orderItemIndex < 0 || !orderUnlock.ContainsKey(orderItemIndex))
                return null;
            return orderUnlock[orderItemIndex];
        }

        /// <summary>
        /// Maps each order-board slot index (0–8) to the rank category that opens it. Example:
        /// index 1 gives Middle, index 7 gives Upper, index 9 gives null. Slots 0 and 2–4 are
        /// available from Under.
        /// </summary>
        private static readonly Dictionary<int,MstRank.Categories> orderUnlock
            = new Dictionary<int, MstRank.Categories>
            {
                { 0, MstRank.Categories.Under },
                { 1, MstRank.Categories.Middle },
                { 2, MstRank.Categories.Under },
                { 3, MstRank.Categories.Under },
                { 4, MstRank.Categories.Under },
                { 5, MstRank.Categories.Lower },
                { 6, MstRank.Categories.Middle },
                { 7, MstRank.Categories.Upper },
                { 8, MstRank.Categories.Rich }
            };
    }
}

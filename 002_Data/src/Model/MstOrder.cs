using System.Collections.Generic;
using UniLinq;

namespace Model
{
    /// <summary>
    /// 注文Mstモデル
    /// </summary>
    public class MstOrder
    {
        /// <summary>
        /// Wraps a customer order, with the level range it applies to, its rewards and the items it
        /// needs.
        /// </summary>
        Data.MstOrder data;

        public MstOrder(Data.MstOrder data)
        {
            this.data = data;
            // Required items are wrapped once and keep the order of the data rows.
            RequiredItems = data.requiredItems.Select(d => new MstOrderItem(d)).ToList();
        }

        /// <summary>
        /// 注文ID
        /// </summary>
        /// <value>The identifier.</value>
        public int Id {
            get {
                return this.data.id;
            }
        }

        /// <summary>
        /// 注文カテゴリー
        /// </summary>
        /// <value>The category.</value>
        public Categories Category {
            get {
                return this.data.category;
            }
        }

        /// <summary>
        /// 下限レベル
        /// </summary>
        /// <value>The lower level.</value>
        public int LowerLevel {
            get {
                // LowerLevel and UpperLevel give the player level range in which this order
                // applies.
                return this.data.lowerLevel;
            }
        }

        /// <summary>
        /// 上限レベル
        /// </summary>
        /// <value>The upper level.</value>
        public int UpperLevel {
            get {
                return this.data.upperLevel;
            }
        }

        /// <summary>
        /// 報酬金額
        /// </summary>
        /// <value>The money.</value>
        public int Money {
            get {
                return this.data.money;
            }
        }

        /// <summary>
        /// 経験値
        /// </summary>
        /// <value>The exp point.</value>
        public int ExpPoint {
            get {
                return this.data.expPoint;
            }
        }

        /// <summary>
        /// RankPoint
        /// </summary>
        /// <value>The rank point.</value>
        public int RankPoint {
            get {
                return this.data.rankPoint;
            }
        }

        /// <summary>
        /// 同じ注文を出し直すときのクールタイム（秒）
        /// </summary>
        /// <value>The inactive until sec.</value>
        public int InactiveUntilSec {
            get {
                // Cooldown in seconds before the same order can be given again.
                return this.data.inactiveUntilSec;
            }
        }

        /// <summary>
        /// 注文書のタイトル
        /// </summary>
        /// <value>The title.</value>
        public string Title {
            get {
                return this.data.title;
            }
        }
        
        /// <summary>
        /// 必要なアイテムリスト
        /// </summary>
        /// <value>The required items.</value>
        public List<MstOrderItem> RequiredItems {
            get;
            private set;
        }

        /// <summary>
        /// 注文カテゴリー
        /// </summary>
        public enum Categories
        {
            /// <summary>
            /// These numbers must match the order category values stored in the data.
            /// </summary>
            Normal = 0,
            King = 1,
        }
    }
}

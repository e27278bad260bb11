using System.Collections.Generic;


namespace Model
{
    /// <summary>
    /// 障害物の報酬ドロップMstモデル
    /// </summary>
    public class MstObstacleDrop : IIdentifiedModel
    {
        /// <summary>
        /// Wraps one obstacle drop. Item, money and crystal are each optional.
        /// </summary>
        Data.MstObstacleDrop data;



        public MstObstacleDrop(Data.MstObstacleDrop data)
        {
            this.data = data;
        }

        /// <summary>
        /// 報酬ドロップID
        /// </summary>
        /// <value>The identifier.</value>
        public int Id
        {
            get
            {
                return this.data.id;
            }
        }

        /// <summary>
        /// アイテムID
        /// </summary>
        /// <value>The mst item identifier.</value>
        public int? MstItemId
        {
            get
            {
                return this.data.mstItemId;
            }
        }

        /// <summary>
        /// お金
        /// </summary>
        /// <value>The money.</value>
        public int? Money
        {
            get
            {
                return this.data.money;
            }
        }

        /// <summary>
        /// クリスタル
        /// </summary>
        /// <value>The crystal.</value>
        public int? Crystal
        {
            get
            {
                return this.data.crystal;
            }
        }

        /// <summary>
        /// アイテムのデータを取得
        /// </summary>
        /// <value>The mst item.</value>
        public MstItem MstItem
        {
            get
            {
                // A null item id is looked up as id 0, so a drop with no item depends on what
                // lookup 0 returns.
                return MstItem.FindById(this.MstItemId.GetValueOrDefault());
            }
        }

        /// <summary>
        /// 障害物の報酬データ取得
        /// </summary>
        /// <returns>The by I.</returns>
        /// <param name="id">Identifier.</param>
        public static MstObstacleDrop FindByID(int id)
        {
            // Looks the drop up by its own id, not by the obstacle id.
            return Game.Mst.ObstacleDrops.FindById(id);
        }
    }
}

namespace Model
{
    /// <summary>
    /// 障害物Mstモデル
    /// </summary>
    public class MstObstacle :IIdentifiedModel
    {
        /// <summary>
        /// Wraps an obstacle placed on the map, with its grid position, category and facing.
        /// </summary>
        Data.MstObstacle data;



        public MstObstacle(Data.MstObstacle data)
        {
            this.data = data;
        }

        /// <summary>
        /// 障害物ID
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
        public int MstItemId
        {
            get
            {
                return this.data.mstItemId;
            }
        }

        /// <summary>
        /// 障害物の座標 U座標
        /// </summary>
        /// <value>The position u.</value>
        public int PosU
        {
            get
            {
                // The U and V coordinates together give the obstacle's map position.
                return this.data.posU;
            }
        }

        /// <summary>
        /// 障害物の座標 V座標
        /// </summary>
        /// <value>The position v.</value>
        public int PosV
        {
            get
            {
                return this.data.posV;
            }
        }

        /// <summary>
        /// 障害物のカテゴリー
        /// </summary>
        /// <value>The category.</value>
        public Categories Category
        {
            get
            {
                return this.data.category;
            }
        }

        /// <summary>
        /// 表向き表示を判定する
        /// </summary>
        /// <value><c>true</c> if this instance is font; otherwise, <c>false</c>.</value>
        public bool IsFont
        {
            get
            {
                // Direction has only two values, so exactly one of IsFont and IsBack is true.
                return this.data.direction == Directions.Front;
            }
        }

        /// <summary>
        /// 裏向き表示を判定する
        /// </summary>
        /// <value><c>true</c> if this instance is back; otherwise, <c>false</c>.</value>
        public bool IsBack
        {
            get
            {
                return this.data.direction == Directions.Back;
            }
        }


        /// <summary>
        /// 石であるかを判定する
        /// </summary>
        /// <value><c>true</c> if this instance is stone; otherwise, <c>false</c>.</value>
        public bool IsStone
        {
            get
            {
                return this.data.category == Categories.Stone;
            }
        }

        /// <summary>
        /// 雑草であるかを判定する
        /// </summary>
        /// <value><c>true</c> if this instance is weed; otherwise, <c>false</c>.</value>
        public bool IsWeed
        {
            get
            {
                return this.data.category == Categories.Weed;
            }
        }

        /// <summary>
        /// カテゴリー
        /// </summary>
        public enum Categories
        {
            /// <summary>
            /// These numbers must match the category values stored in the master data.
            /// </summary>
            BroadleafTree = 0,
            ConiferousTree = 1,
            Stone = 2,
            Weed = 3,
        }

        /// <summary>
        /// 障害物の向き
        /// </summary>
        public enum Directions
        {
            /// <summary>
            /// These numbers must match the direction values stored in the data.
            /// </summary>
            Front = 0,
            Back = 1,
        }
    }
}

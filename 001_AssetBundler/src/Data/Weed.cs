namespace Data
{
    /// <summary>
    /// ユーザー雑草情報
    /// </summary>
    public class Weed
    {
        /// <summary>
        /// ユーザー障害物のID
        /// </summary>
        public int id;

        /// <summary>
        /// 障害物位置：マップタイル水平単位
        /// </summary>
        public int? posU;

        /// <summary>
        /// 障害物位置：マップタイル垂直単位
        /// </summary>
        public int? posV;

        /// <summary>
        /// 成長完了日時
        /// </summary>
        public string growAt;

        /// <summary>
        /// マスターの障害物ID
        /// </summary>
        public int mstObstacleId;

        /// <summary>
        /// 障害物ドロップマスターID
        /// </summary>
        public int mstObstacleDropId;
    }
}

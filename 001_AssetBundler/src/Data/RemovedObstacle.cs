namespace Data
{
    /// <summary>
    /// 除去した障害物情報
    /// </summary>
    public class RemovedObstacle
    {
        /// <summary>
        /// マスタObstacleのid
        /// </summary>
        public int mstObstacleId;

        /// <summary>
        /// マスタObstacleDropのid
        /// </summary>
        public int? mstObstacleDropId;
    }
}

namespace Data
{
    /// <summary>
    /// 入手ポイント
    /// </summary>
    public class PoolingPoint
    {
        /// <summary>
        /// （経験値）入手ポイント
        /// </summary>
        public int expPoint;

        /// <summary>
        /// ランクポイント入手ポイント
        /// </summary>
        public int rankPoint;
    }
}

namespace Data
{
    /// <summary>
    /// クリスタル配布
    /// </summary>
    public class CrystalDistribution
    {
        /// <summary>
        /// 無償クリスタル配布個数
        /// </summary>
        public int freeCrystal;

        /// <summary>
        /// 有償クリスタル配布個数
        /// </summary>
        public int paidCrystal;
    }
}

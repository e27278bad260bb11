namespace Data
{
    /// <summary>
    /// ユーザー土地情報
    /// </summary>
    public class TappedLand
    {
        /// <summary>
        /// 土地ID
        /// </summary>
        public int landId;
    }
}

/*
 * Carries a user's rank id, rank points, level, experience, money and crystals as plain ints, each
 * zero until set.
 */
namespace Data
{
    public class UserStatus
    {
        public int mstRankId;
        public int rankPoint;
        public int level;
        public int expPoint;

        /// <summary>
        /// ベル
        /// </summary>
        public int money;

        /// <summary>
        /// クリスタル
        /// </summary>
        public int crystal;
    }
}

/*
 * Defines the shared read-only shape of one login-bonus day's reward: the day number, the reward
 * category, optional master IDs and an amount. Subclasses supply each value, for example from a
 * stored data record.
 */
namespace Model
{

    /// <summary>
    /// ログインボーナスの各日の報酬
    /// </summary>
    public abstract class LoginBonusRewardBase
    {
        /// <summary>
        /// 何日目のログインボーナスか
        /// </summary>
        public abstract int DayNumber {
            get;
        }

        /// <summary>
        /// リワードのカテゴリ
        /// </summary>
        public abstract LoginBonusRewardCategory RewardCategory {
            get;
        }

        /// <summary>
        /// リワードマスタのID
        /// </summary>
        public abstract global::System.Nullable<global::System.Int32> RewardId {
            get;
        }

        /// <summary>
        /// リワードマスタのサブID
        /// </summary>
        public abstract global::System.Nullable<global::System.Int32> RewardSubId {
            get;
        }

        /// <summary>
        /// Quantity granted for this day's reward; unlike the IDs, it is never nullable.
        /// </summary>
        public abstract int Amount {
            get;
        }
    }
}

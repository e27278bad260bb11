/*
 * Backs each LoginBonusRewardBase value with a field of a stored record, making one day of the
 * login-bonus schedule usable wherever the base type is expected.
 */
namespace Model
{

    /// <summary>
    /// ログインボーナスの各日のアイテム報酬
    /// </summary>
    public class MstLoginBonusReward : LoginBonusRewardBase
    {
        Data.MstLoginBonusReward data;

        public MstLoginBonusReward(Data.MstLoginBonusReward data)
        {
            this.data = data;
        }

        public override int DayNumber {
            get {
                return data.dayNumber;
            }
        }

        public override LoginBonusRewardCategory RewardCategory {
            get {
                return data.rewardCategory;
            }
        }

        /// <summary>
        /// Null when the record has no reward master ID; the same holds for RewardSubId.
        /// </summary>
        public override int? RewardId {
            get {
                return data.rewardId;
            }
        }

        public override int? RewardSubId {
            get {
                return data.rewardSubId;
            }
        }

        public override int Amount {
            get {
                return data.amount;
            }
        }
    }
}

/*
 * Read-only wrapper over the princess-order tuning record, with its mood penalty and timing
 * values, daily activation limit, mood bounds, base mood gain and reward rank-point coefficient.
 * Each getter returns its stored field unchanged.
 */
namespace Model
{
    public class MstPrincessOrderSetting
    {
        /// <summary>
        /// Readonly, so the wrapped record reference cannot be swapped after construction.
        /// </summary>
        private readonly Data.MstPrincessOrderSetting data;

        public MstPrincessOrderSetting(Data.MstPrincessOrderSetting data)
        {
            this.data = data;
        }

        /// <summary>
        /// 機嫌を減少する数値
        /// </summary>
        public int ReduceEnjoyment {
            get { return data.reduceEnjoyment; }
        }

        /// <summary>
        /// 依頼失敗から何秒後に機嫌が回復するか
        /// </summary>
        public int FailSecond {
            // A count of seconds; it is returned as stored, with no conversion to a time span.
            get { return data.failSecond; }
        }

        /// <summary>
        /// 何秒で機嫌が回復するか
        /// </summary>
        public int RecoverSecond {
            get { return data.recoverSecond; }
        }

        /// <summary>
        /// 一日に依頼を起こす回数の制限
        /// </summary>
        public int ActivateLimitCount {
            get { return data.activateLimitCount; }
        }

        /// <summary>
        /// 機嫌の最低値
        /// </summary>
        public int MinEnjoyment {
            // MinEnjoyment and MaxEnjoyment are returned as stored; this class does not check that
            // the minimum is below the maximum.
            get { return data.minEnjoyment; }
        }

        /// <summary>
        /// 機嫌の最大値
        /// </summary>
        public int MaxEnjoyment {
            get { return data.maxEnjoyment; }
        }

        /// <summary>
        /// 機嫌上昇値の初期値
        /// </summary>
        public int AddEnjoymentBase {
            get { return data.addEnjoymentBase; }
        }

        /// <summary>
        /// 報酬時のランクポイントに掛ける係数
        /// </summary>
        public double RewardRankPointCoef {
            // The only fractional setting; callers multiply a rank point by it and must choose how
            // to round.
            get { return data.rewardRankPointCoef; }
        }
    }
}

/*
 * Exposes one order sheet row: its rewards, trust requirement, free container count, time limit
 * and volume. It also derives rank points and trust-scaled compensation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Model
{
    /// <summary>
    /// 海上の町の注文書
    /// </summary>
    public class MstCityOrderSheet : IIdentifiedModel
    {
        /// <summary>
        /// Multiplies the friendship reward to give rank points, so 15 friendship points give 150.
        /// </summary>
        private const int RankPointRate = 10; // 提督経験値の獲得倍率

        private Data.MstCityOrderSheet data;

        public MstCityOrderSheet(Data.MstCityOrderSheet data, List<MstCity> cities)
        {
            this.data = data;
            MstCity = cities.FetchById(data.mstCityId);
        }

        public int Id { get { return data.id; } }
        // 好感度獲得
        public int RewardFriendshipPoint { get { return data.rewardFriendshipPoint; } }
        // 信頼度の報酬
        public int RewardTrustPoint { get { return data.rewardTrustPoint; } }
        // お金の報酬
        public int RewardMoney { get { return data.rewardMoney; } }
        // 提督経験値の獲得
        public int RewardRankPoint { get { return data.rewardFriendshipPoint * RankPointRate; } }
        // 信頼度の最小要求値
        public int RequiredTrust { get { return data.requiredTrust; } }
        // 要求する空きコンテナの要求数
        public int RequiredFreeContainers { get { return data.requiredFreeContainers; } }
        // 制限時間
        public TimeSpan TimeLimit { get { return TimeSpan.FromMinutes(data.timeLimit); } }
        // 要求する商品の量のアイコン表示
        public MstCityOrderVolume Volume { get { return data.volume; } }
        //要求する商品の量のアイコン表示
        public int Difficulty { get { return (int)data.volume; } }
        // 信頼度による補償金
        public int CompensationMoneyWithTrust(TradeShipCityModel city)
        {
            // Divides the compensation by 1 + trust/100 and truncates the result. With 1000 and
            // trust 25 it pays 800, and with trust 0 it pays the full amount.
            return (int)(data.compensationMoney * (100f / (100f + city.TrustPoint)));
        }

        public MstCity MstCity { get; private set; }
    }
}

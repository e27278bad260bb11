/*
 * Game settings held as plain data: nested structs group prices, tutor pricing, university rules,
 * house bonus options and share messages, and top-level fields hold timing values. Struct fields
 * default to zero or null when unset, while several int fields start at int.MaxValue or at a fixed
 * number instead.
 */
namespace Data
{
    /// <summary>
    /// ゲーム設定情報
    /// </summary>
    public class GameConfig
    {
        #region Nested Structures

        public struct Price
        {
            /// <summary>
            /// アバタークリアリファイ
            /// </summary>
            public int avatarClarify;

            /// <summary>
            /// 訪問権ポイント回復
            /// </summary>
            public int recoverVisitPoint;

            /// <summary>
            /// キオスク解体
            /// </summary>
            public int kioskDestroy;

            /// <summary>
            /// 婚約取消
            /// </summary>
            public int proposalCancel;

            /// <summary>
            /// 性格操作
            /// </summary>
            public int manipulateTrait;

            public int fianceCandidates;

            public int princessOrderRecoverPrice;

            public int obstacleRemoveCost;
        }

        public struct RankCostumeRarity
        {
            public int rank;
            public int[] rarity;
        }
        /// <summary>
        /// Three hour values paired by name with three prices; all six are zero unless set.
        /// </summary>
        public struct TutorPrice
        {
            public int lowerHour;
            public int middleHour;
            public int highHour;
            public int lowerPrice;
            public int middlePrice;
            public int highPrice;
        }
        public struct University
        {
            public int requiredRank;
            public int resultCheckRandomizedSeconds;
            public int ageMax;
            public int ageMin;
            public int entryCountCheckInterval;
            public int concentrationMax;
            public int concentrationMin;
            /// <summary>
            /// This is a nested struct, so an unset university carries a zeroed rate with all three
            /// doubles at 0.
            /// </summary>
            public UniversityReportCountRate reportCountRate;
        }
        public struct UniversityReportCountRate
        {
            /// <summary>
            /// These are three doubles for the report tiers, and no range is enforced here.
            /// </summary>
            public double excellent;
            public double good;
            public double satisfactory;
        }

        public struct HouseBonusExpansion
        {
            public int amount;

            /// <summary>
            /// 最大更新期間（日）
            /// </summary>
            public int maxPeriod;

            /// <summary>
            /// 更新割引率（0.0～1.0）
            /// </summary>
            public double earlyRenewalDiscountRate;

            /// <summary>
            /// As an array field, this is null until assigned, even though the enclosing struct is
            /// a value type.
            /// </summary>
            public Option[] options;

            public struct Option
            {
                /// <summary>
                /// マスタHouseBonusExpansionCategoryのid
                /// </summary>
                public int category;

                /// <summary>
                /// ご利用期間（日）
                /// </summary>
                public int period;

                /// <summary>
                /// クリスタル消費数
                /// </summary>
                public int crystal;
            }
        }

        public struct UrlProposal
        {
            public string twitterMessage;
            public string lineMessage;
        }

        /// <summary>
        /// Unlike the other nested types this is a class, so the npcSpouseSchedule field is null
        /// until assigned; once created, both spans start at int.MaxValue.
        /// </summary>
        public class NpcSpouseSchedule
        {
            public int visibleSpan = int.MaxValue;
            public int renewInterval = int.MaxValue;
        }
        #endregion

        /// <summary>
        /// 各金額
        /// </summary>
        public Price price;
        /// <summary>
        /// These are value-type fields, so even when never assigned they exist with every member
        /// zero.
        /// </summary>
        public TutorPrice tutorPrice;
        public University university;
        public HouseBonusExpansion houseBonusExpansion;

        /// <summary>
        /// NPC配偶者相関
        /// </summary>
        public NpcSpouseSchedule npcSpouseSchedule;

        /// <summary>
        /// 1ゲーム内年別倍率基準時間（秒）
        /// </summary>
        public int gameYear = 86400;

        /// <summary>
        /// Starts at int.MaxValue, like the two interval fields below whose documented unit is
        /// seconds; 2147483647 seconds is roughly 68 years.
        /// </summary>
        public int adoptionInterval = int.MaxValue;

        /// <summary>
        /// ポーリング間隔（サーバ公開間隔参考値配下）（秒）
        /// </summary>
        public int pollingInterval = int.MaxValue;

        /// <summary>
        /// シーン間隔再読込発火時間（秒）
        /// </summary>
        public int sceneReloadTriggerSpan = int.MaxValue;

        /// <summary>
        /// 動画リワード付与上限（日）
        /// </summary>
        public int videoRewardDailyMax = 5;

        /// <summary>
        /// 招待などからアプリに戻ってきた時にシェアするための文言
        /// </summary>
        public UrlProposal urlProposal;

        /// <summary>
        /// マスタデータ更新時に送付するタイムスタンプ
        /// </summary>
        public GameTime sha1Timestamp;
    }
}

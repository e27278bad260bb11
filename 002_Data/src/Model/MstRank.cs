using System.Collections.Generic;
using UniLinq;

namespace Model
{
    /// <summary>
    /// Wraps one player rank row, with its point range, category and the level cap it unlocks.
    /// </summary>
    public class MstRank :IIdentifiedModel
    {
        /// <summary>
        /// Rank level that the store review prompt is tied to.
        /// </summary>
        public static readonly int ASK_FOR_STORE_REVIEW_RANK = 6;
        
        Data.MstRank data;

        public MstRank(Data.MstRank data)
        {
            this.data = data;
        }

        /// <summary>
        /// ランクの識別子
        /// </summary>
        public int Id {
            get {
                return this.data.id;
            }
        }

        /// <summary>
        /// ランクのレベル
        /// </summary>
        public int Level {
            get {
                return this.data.level;
            }
        }

        /// <summary>
        /// ランクの名称
        /// </summary>
        string Name {
            get {
                return this.data.name;
            }
        }

        /// <summary>
        /// ランクのカテゴリー
        /// </summary>
        public Categories Category {
            get {
                return this.data.category;
            }
        }

        /// <summary>
        /// ランクの下限値
        /// </summary>
        public int RangeMin {
            get {
                return this.data.rangeMin;
            }
        }

        /// <summary>
        /// ランクの上限値
        /// </summary>
        public int RangeMax {
            get {
                return this.data.rangeMax;
            }
        }

        /// <summary>
        /// 友達価格
        /// </summary>
        public int AvatarModifier {
            get {
                return this.data.avatarModifier;
            }
        }
        
        /// <summary>
        /// レベル限界解放
        /// </summary>
        public int UserLevelLimit {
            get {
                return this.data.userLevelLimit;
            }
        }

        /// <summary>
        /// ランクの最大値
        /// </summary>
        public static int UserRankLimit {
            get {
                // Works out the highest rank level on every read. It throws if no ranks are
                // loaded.
                return Game.Mst.Ranks.Select(r => r.Level).Max();
            }
        }

        /// <summary>
        /// ランクアップ時のアクティベーションを取得する
        /// </summary>
        public List<MstRankupActivation> RankupActivations {
            get {
                return MstRankupActivation.FindAllByRank( this.Level );
            }
        }

        /// <summary>
        /// ランクアップ報酬を取得する
        /// </summary>
        public List<MstRankupReward> RankupRewards {
            get {
                return MstRankupReward.FindAllByRank( this.Level );
            }
        }

        /// <summary>
        /// IDで探す
        /// </summary>
        /// <returns>指定されたIDのﾓﾃﾞﾙ</returns>
        /// <param name="id">I.</param>
        public static MstRank FindByID(int id)
        {
            return Game.Mst.Ranks.FindById(id);
        }
        
        /// <summary>
        /// ランクレベルで探す
        /// </summary>
        /// <returns>指定されたランクレベルのﾓﾃﾞﾙ</returns>
        /// <param name="rankLevel">Rank level.</param>
        public static MstRank FindByRankLevel(int rankLevel)
        {
            return Game.Mst.Ranks.Find(r => r.Level == rankLevel);
        }
        
        /// <summary>
        /// 指定されたポイントから、所属しているランクを返します
        /// 該当するランクが無い場合は最後のランクを返します。
        /// </summary>
        /// <returns>指定ポイントでの所属ランク</returns>
        /// <param name="rankPoint">Rank point.</param>
        public static MstRank RankForPoint(int rankPoint)
        {
            // Takes the first rank whose upper bound reaches the given points, which depends on
            // Ranks being sorted by range. Points above every range fall back to the last rank.
            MstRank mstRank = Game.Mst.Ranks.Find(r => r.RangeMax >= rankPoint);
            return mstRank ?? Game.Mst.Ranks.Last();
        }

        /// <summary>
        /// ランクとして表記する値を計算する
        /// たとえば Rank = 1 なら Value は 1。
        /// Rank = 5 なら Value は 1.
        /// Rank = 6 なら Value は 2となる
        /// </summary>
        /// <returns>The rank value.</returns>
        /// <param name="rank">MstRank.Rank</param>
        public static int CalcRankValue(int rank)
        {
            // Five ranks share one displayed value: ranks 1 to 5 give 1, 6 to 10 give 2, and 11
            // gives 3.
            return ((rank - 1) / 5) + 1;
        }

        /// <summary>
        /// ランク毎の星の数（値）を計算する
        /// Rankが1なら Valueは1。Rankが5なら Valueは5。
        /// Rankが6なら Valueは1となる。
        /// </summary>
        /// <returns>The rank star value.</returns>
        /// <param name="rank">MstRank.Rank</param>
        public static int CalcRankStarValue(int rank)
        {
            // The star count cycles from 1 to 5: rank 5 gives 5, rank 6 gives 1, rank 12 gives 2.
            return ((rank - 1) % 5) + 1;
        }

        /// <summary>
        /// 書き表し用ランクを実ランクに変換する
        /// </summary>
        /// <returns>A Rank.</returns>
        /// <param name="rankValue">rank value.</param>
        public static int CalcRank(int rankValue)
        {
            // Value 1 gives 6 and value 2 gives 11.
            return rankValue * 5 + 1;
        }

        /// <summary>
        /// ランクに対応したランクアイコン保存パスを取得する
        /// </summary>
        /// <returns>ファイルパス.</returns>
        /// <param name="rank">ランク値</param>
        public static string GetRankIconPath(int rank)
        {
            // Rank 7 gives display value 2, so the path is "UserRank02Ico". The leading 0 is fixed
            // text, so a value of 10 or more gives three digits.
            var path = "UserRank0";
            var rankValue = MstRank.CalcRankValue(rank);
            path += rankValue.ToString();
            path += "Ico";
            return path;
        }

        /// <summary>
        /// ランクに対応したランク星マーク保存パスを取得する
        /// </summary>
        /// <returns>ファイルパス.</returns>
        /// <param name="rank">ランク値</param>
        public static string GetRankStarIconPath(int rank)
        {
            // Rank 7 gives 2 stars, so the path is "UserRankStar02Ico".
            var path = "UserRankStar0";
            var rankValue = MstRank.CalcRankStarValue(rank);
            path += rankValue.ToString();
            path += "Ico";
            return path;
        }

        /// <summary>
        /// ランクに対応したランク背景画像保存パスを取得する
        /// </summary>
        /// <returns>ファイルパス.</returns>
        /// <param name="rank">ランク値</param>
        public static string GetRankBgIconPath(int rank)
        {
            // Same display value as the icon, ending in "Img": rank 7 gives "UserRank02Img".
            var path = "UserRank0";
            var rankValue = MstRank.CalcRankValue(rank);
            path += rankValue.ToString();
            path += "Img";
            return path;
        }

        /// <summary>
        /// ランクのカテゴリ
        /// </summary>
        public enum Categories
        {
            /// <summary>
            /// These numbers must match the stored category values; CategoryNum holds value 10
            /// among them.
            /// </summary>
            Under = 0,
            Lower = 1,
            Middle = 2,
            Upper = 3,
            Rich = 4,
            Viscount = 5,
            Earl = 6,
            Wildgraf = 7,
            Waldgraf = 8,
            Raugraf = 9,
            CategoryNum = 10,
            Landgraf = 11,
            Burggraf = 12,
            Altgraf = 13,
            Reichsgraf = 14,
            Royal = 15,
            King = 16
        }
    }
}

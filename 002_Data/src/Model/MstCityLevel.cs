/*
 * Wraps one city level row, a band of friendship points for one city, and maps a point total to
 * its level.
 */
using System.Linq;

namespace Model
{
    /// <summary>
    /// 海上の町のレベルのマスタデータ
    /// 好感度レベルと考えて相違ない
    /// </summary>
    public class MstCityLevel : IIdentifiedModel
    {
        private Data.MstCityLevel data;

        public MstCityLevel(Data.MstCityLevel data)
        {
            this.data = data;
        }

        public int Id { get { return data.id; } } // マスタデータのID
        public int Level { get { return data.level; } } // 海上の町の好感度レベル 
        public int MstCityId { get { return data.mstCityId; } } // 対応する海上の町のID 
        public int RangeMin { get { return data.rangeMin; } } // レベルの開始好感度
        public int RangeMax { get { return data.rangeMax; } } // レベルの終了好感度
        public int FriendshipDiscount { get { return data.friendshipDiscountBase; } } // 好感度による割引

        /// <summary>
        /// Band bounds are RangeMin inclusive and RangeMax exclusive, so with bands 0–100 and
        /// 100–250 the value 100 falls in the second band. A point above every band falls back to
        /// the city's last level in list order. If the city has no levels at all, it falls back to
        /// the last level of any city.
        /// </summary>
        public static MstCityLevel LevelForPoint(int point, MstCity city)
        {
            var level = Enumerable.Where(Game.Mst.CityLevels, l => l.MstCityId == city.Id)
                .Where(l => l.RangeMin <= point && point < l.RangeMax)
                .FirstOrDefault();
            //最大のレベルであった場合はデータにない
            return level ?? Game.Mst.CityLevels.Where(l => l.MstCityId == city.Id).LastOrDefault() ?? Game.Mst.CityLevels.Last();
        }
    }
}

/*
 * Read-only wrapper that pairs a trade rank level with its MaxMoney value from the master row.
 */
using Data;
namespace Model
{
    public class MstTradeRankMoney
    {
        Data.MstTradeRankMoney data;

        public MstTradeRankMoney(Data.MstTradeRankMoney data)
        {
            this.data = data;
        }

        public int RankLevel
        {
            get { return data.rankLevel; }
        }

        public int MaxMoney
        {
            get { return data.maxMoney; }
        }
    }
}

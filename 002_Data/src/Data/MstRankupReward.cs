/*
 * Row pairing a rank level with an item id and an amount.
 */
namespace Data
{
    public struct MstRankupReward
    {
        public int rankLevel;
        public int mstItemId;
        public int amount;
    }
}

/*
 * A lucky bag result: the costume id and the colour id that came out.
 */
namespace Data
{
    public struct LuckyBagResult
    {
        public int mstCostumeId;
        public int mstCostumeColorId;
    }
}

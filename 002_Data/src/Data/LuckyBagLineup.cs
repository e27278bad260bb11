/*
 * One lineup entry: a costume id with its percentage, held as a string.
 */
namespace Data
{
    public struct LuckyBagLineup
    {
        public int mstCostumeId;
        public string percentage;
    }
}

/*
 * Holds four span values plus an array of MstShoppingCartSetting entries, which is null until
 * assigned.
 */
namespace Data
{
    public struct MstShoppingCart
    {
        public int firstFreeRentalSpan;
        public int freeRentalSpan;
        public int returningSpan;
        public int freeRentalRecoverSpan;
        public MstShoppingCartSetting[] settings;
    }
}

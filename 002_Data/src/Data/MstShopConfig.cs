/*
 * Per-config row with level thresholds, an allowed amount, and optional money and crystal values.
 */
namespace Data
{
    using System;

    public struct MstShopConfig
    {
        public int requiredLevel;
        public int displayLevel;
        public int allowedAmount;
        public Nullable<int> money;
        public Nullable<int> crystal;
    }
}

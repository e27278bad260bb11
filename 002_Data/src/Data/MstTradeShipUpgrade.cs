/*
 * Upgrade row for a category and level with a double amount and up to three item costs; the second
 * and third item ids are nullable.
 */
namespace Data
{
    using System;

    public struct MstTradeShipUpgrade
    {
        public int id;
        public global::UpgradeCategory category;
        public int level;
        public double amount;
        public int mstItemId1;
        public int amount1;
        public Nullable<int> mstItemId2;
        public int amount2;
        public Nullable<int> mstItemId3;
        public int amount3;
    }
}

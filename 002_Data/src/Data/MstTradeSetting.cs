/*
 * Single struct of trade-related settings, almost all plain integers. The fields
 * voyageRepairCrystalRateFloatString and cityRepairCrystalRateFloatString hold text rather than
 * numbers, so any numeric use needs parsing first. enhanceFriendshipProbability is an int array
 * that stays null until it is assigned.
 */
namespace Data
{
    public struct MstTradeSetting
    {
        public int fuelPerCrystal;
        public int requiredRankLevel;
        public int voyageRepairPercent;
        public int escapeConsumeFuel;
        public int containerLockCrystal;
        public int crystalLocalPrice;
        public int voyageEventIntervalMinute;
        public int baseEditMoneyRate;
        public int escapePirateLimit;
        public int voyageRepairMoneyRate;
        public string voyageRepairCrystalRateFloatString;
        public int cityRepairMoneyRate;
        public string cityRepairCrystalRateFloatString;
        public int[] enhanceFriendshipProbability;
        public int enhanceProcessCrystalAmount;
        public int enhanceAdvanceCrystalAmount;
        public int reduceWaitingTimeCrystal;
        public int encountHappningCrystal;
    }
}

/*
 * Per-rank-level row with an image path; facility id and amount may be null.
 */
namespace Data
{
    using System;

    public struct MstRankupActivation
    {
        public int rankLevel;
        public string imagePath;
        public Nullable<int> mstFacilityId;
        public Nullable<int> amount;
    }
}

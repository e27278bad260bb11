/*
 * Holds a list of per-avatar details plus god and exp points.
 */
using System.Collections.Generic;

namespace Data
{
    public struct NurseryPraiseReward
    {
        public List<NurseryPraiseDetail> details;
        public int godPoint;
        public int expPoint;
    }
}

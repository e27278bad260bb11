/*
 * Wraps a Data.PoolingPoint and exposes its expPoint and rankPoint values as the read-only
 * ExpPoint and RankPoint properties.
 */
using System;
using UniRx;
using Data;

namespace Model
{
    public struct PoolingPoint
    {
        private Data.PoolingPoint data;

        public PoolingPoint(Data.PoolingPoint data)
        {
            this.data = data;
        }

        public Int32 ExpPoint { get { return data.expPoint; } }
        public Int32 RankPoint { get { return data.rankPoint; } }
    }
}

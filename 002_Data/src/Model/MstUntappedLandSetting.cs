/*
 * Wraps the untapped land setting row, which holds the rank level needed and the items required.
 * The constructor converts the required items once into RequiredItem values.
 */
using System.Linq;
using System.Collections.Generic;
using Data;

namespace Model
{
    public class MstUntappedLandSetting
    {
        Data.MstUntappedLandSetting data;
        /// <summary>
        /// Fixed at 10 and shared by all instances; it is not read from the row.
        /// </summary>
        public static readonly int obtainRankPoint = 10;

        public MstUntappedLandSetting(Data.MstUntappedLandSetting data)
        {
            this.data = data;
            RequiredItems = data.requiredItems.Select(d => new RequiredItem(d)).ToList();
        }

        public int RequiredRankLevel
        {
            get { return data.requiredRankLevel; }
        }

        public List<RequiredItem> RequiredItems
        {
            get;
            // Protected setter, so only this class and its subclasses can swap the list, though
            // the list's contents stay editable.
            protected set;
        }

        /// <summary>
        /// Struct wrapper over a raw required item, exposing its item Id and amount.
        /// </summary>
        public struct RequiredItem
        {
            Data.MstUntappedLandSetting.RequiredItem data;

            public RequiredItem(Data.MstUntappedLandSetting.RequiredItem data)
            {
                this.data = data;
            }

            public int MstItemId
            {
                get { return data.mstItemId; }
            }

            public int Amount
            {
                get { return data.amount; }
            }
        }
    }
}

/*
 * Holds a costume id together with a list of colour ids, each paired with an amount.
 */
using System.Collections.Generic;

namespace Data
{
    public struct CostumeItem
    {
        public int mstCostumeId;
        public List<CostumeItemColor> colors;
    }

    public struct CostumeItemColor
    {
        public int mstCostumeColorId;
        public int amount;
    }
}

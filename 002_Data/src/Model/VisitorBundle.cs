/*
 * Turns a server visitor bundle into models by wrapping each visitor, shopper and chopper record
 * in its model type; the three lists are filled once here and can only be replaced from inside the
 * class.
 */
using System.Collections.Generic;
using UniLinq;

namespace Model
{
    public class VisitorBundle
    {
        public List<VisitingUserModel> Visitors { get; private set; }
        public List<VisitingShopperModel> Shoppers { get; private set; }
        public List<ChopperModel> Choppers { get; private set; }

        public VisitorBundle(Data.VisitorBundle data)
        {
            Visitors = data.visitors.Select(d => new VisitingUserModel(d)).ToList();
            Shoppers = data.shoppers.Select(d => new VisitingShopperModel(d)).ToList();
            Choppers = data.choppers.Select(d => new ChopperModel(d)).ToList();
        }
    }
}

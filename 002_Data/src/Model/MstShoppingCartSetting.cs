/*
 * Read-only wrapper over one cart rental option, exposing its Id, price, extension price and span
 * straight from the row.
 */
using Data;
namespace Model
{
    public class MstShoppingCartSetting : IIdentifiedModel
    {
        Data.MstShoppingCartSetting data;

        public MstShoppingCartSetting(Data.MstShoppingCartSetting data)
        {
            this.data = data;
        }

        public int Id
        {
            get { return data.id; }
        }

        public int Price
        {
            get { return data.price; }
        }

        public int ExtendPrice
        {
            get { return data.extendPrice; }
        }

        public int Span
        {
            get { return data.span; }
        }

    }
}

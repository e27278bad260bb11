/*
 * Holds the shopping-cart master row and its rental settings. The constructor turns each raw
 * setting into an MstShoppingCartSetting once. The static span properties always read from the
 * instance stored in Game.Mst.ShoppingCart, not from the instance they are called on, so they only
 * work after that instance is loaded.
 */
using System.Linq;
using System.Collections.Generic;
using Data;

namespace Model
{
    public class MstShoppingCart
    {
        Data.MstShoppingCart data;

        public List<MstShoppingCartSetting> Settings;

        public MstShoppingCart(Data.MstShoppingCart data)
        {
            this.data = data;
            // Settings keep the order of data.settings.
            Settings = data.settings.Select(d => new MstShoppingCartSetting(d)).ToList();
        }

        public static int FirstFreeRentalSpan
        {
            get { return Game.Mst.ShoppingCart.data.firstFreeRentalSpan; }
        }

        public static int ReturningSpan
        {
            get { return Game.Mst.ShoppingCart.data.returningSpan; }
        }

        public static int FreeRentalSpan
        {
            get { return Game.Mst.ShoppingCart.data.freeRentalSpan; }
        }

        public static int FreeRentalRecoverSpan
        {
            get { return Game.Mst.ShoppingCart.data.freeRentalRecoverSpan; }
        }
    }
}

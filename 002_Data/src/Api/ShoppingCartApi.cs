/*
 * Client calls for shopping carts: listing every cart slot, renting carts, sending a cart out with
 * a product, finishing or collecting it, and selling to a visiting shopper. Index pads the
 * server's list so callers always get CartMax entries numbered from 1. The other methods send a
 * WWWForm keyed mostly by cart_number and drop the reply to Unit.
 */
using Data;
using Model;
using UnityEngine;
using UniPromise;
using System.Linq;
using System;
using UniRx;
using UniRx.Async.Triggers;

namespace Api
{
  public class ShoppingCartApi : ServerApi
  {
    static readonly string basePath = "/api/shopping_carts";

    public static UniPromise.Promise<ShoppingCartModel[]> Index()
    {
      return ServerApi.Get<ShoppingCartModel[]>(basePath).Select(models =>
      {
        // There is one entry per slot, so index i holds cart number i + 1.
        ShoppingCartModel[] allCarts = new ShoppingCartModel[ShoppingCartModel.CartMax];

        for (int i = 0; i < ShoppingCartModel.CartMax; i++)
        {
          var cartNum = i + 1;
          // Array.Find returns the first match, so for duplicate cart numbers only the first is
          // kept. Carts numbered outside 1..CartMax are dropped.
          var model = Array.Find(models, m => m.cartNumber == cartNum);
          // Slots the server did not return get an empty model with only cartNumber set. For
          // example, with CartMax 3 and server carts 1 and 3, slot 1 gets a new cart numbered 2.
          allCarts[i] = model ?? new ShoppingCartModel() { cartNumber = cartNum };
        }

        // The fill loop already places carts in ascending order, and this sort keeps that order.
        Array.Sort(allCarts, (a, b) => a.cartNumber.CompareTo(b.cartNumber));

        return allCarts;
      });
    }

    public static Promise<Unit> Rental(ShoppingCartModel cart, RentalCartCourse course)
    {
      var param = new WWWForm();
      param.AddField("cart_number", cart.cartNumber);
      // The course's mstShoppingCartSettingId is sent under the mst_shopping_cart_id key.
      param.AddField("mst_shopping_cart_id", course.mstShoppingCartSettingId);

      return ServerApi.Post(basePath + "/rental", param).AsUnit();
    }

    public static Promise<Unit> FreeRental()
    {
      // No form is passed, so no cart or course is named.
      return ServerApi.Post(basePath + "/free_rental").AsUnit();
    }

    public static Promise<Unit> GoCart(ShoppingCartModel cart, AvatarModel avatar, int mstProductId, int amount, Model.MstCostumeColor mstCostumeColor)
    {
      var param = new WWWForm();
      param.AddField("cart_number", cart.cartNumber);
      param.AddField("avatar_id", avatar.id.ToString());
      param.AddField("mst_product_id", mstProductId);

      // The costume color is optional; a null color leaves the field out.
      if (mstCostumeColor != null)
      {
        param.AddField("mst_costume_color_id", mstCostumeColor.Id);
      }

      param.AddField("amount", amount);

      return ServerApi.Post(basePath + "/go", param).AsUnit();
    }

    public static Promise<Unit> ChopTime(ShoppingCartModel cart)
    {
      var param = new WWWForm();
      param.AddField("cart_number", cart.cartNumber);

      // Uses the same form as Complete and Collect; only the force_complete path differs.
      return ServerApi.Post(basePath + "/force_complete", param).AsUnit();
    }

    public static Promise<Unit> Complete(ShoppingCartModel cart)
    {
      var param = new WWWForm();
      param.AddField("cart_number", cart.cartNumber);

      return ServerApi.Post(basePath + "/complete", param).AsUnit();
    }

    public static Promise<Unit> Collect(ShoppingCartModel cart)
    {
      var param = new WWWForm();
      param.AddField("cart_number", cart.cartNumber);

      return ServerApi.Post(basePath + "/collect", param).AsUnit();
    }

    public static Promise<Unit> Sell(VisitingShopperRequestModel shopperRequest)
    {
      var param = new WWWForm();

      param.AddField("id", shopperRequest.Id);
      param.AddField("amount", shopperRequest.Amount);
      param.AddField("mst_product_id", shopperRequest.MstProduct.Id);
      // The color id is read only for costume requests, so MstCostumeColor is not touched
      // otherwise.
      if (shopperRequest.IsCostumeType)
      {
        param.AddField("mst_costume_color_id", shopperRequest.MstCostumeColor.Id);
      }

      return ServerApi.Post(basePath + "/sell", param).AsUnit();
    }
  }
}

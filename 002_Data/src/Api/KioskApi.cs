/*
 * Client calls for player kiosks under /api/kiosks: listing a user's products, reading another
 * owner's stall, listing a product, buying, collecting, removing, disposing stock, toggling sell
 * type, reading purchase history and blocking a user. Calls that act on one listing build the URL
 * from the model's id, while the rest send ids in a form. Several results are reduced to Unit with
 * AsUnit, so callers of those only learn success or failure; the others deserialize into kiosk
 * models.
 */
using System;
using System.Collections.Generic;
using Data;
using Model;
using UniPromise;
using UniRx;
using UnityEngine;

namespace Api
{
    public class KioskApi : ServerApi
    {
        readonly static string basePath = "/api/kiosks";

        public KioskApi()
        {
        }

        public static Promise<List<KioskProductModel>> Index(int userId)
        {
            var param = new WWWForm();
            param.AddField("user_id", userId);
            return Get<List<KioskProductModel>>(basePath, param);
        }

        /// <summary>
        /// 参拝者の売店
        /// </summary>
        public static Promise<NeighberKioskProductModel> NeighberKioskProducts(int userId)
        {
            var param = new WWWForm();
            param.AddField("owner_user_id", userId);
            // The raw NeighberKioskProducts payload is wrapped in a NeighberKioskProductModel by
            // Select; the explicit Func cast pins the lambda's parameter and result types for that
            // call.
            var loadPromise = Get<NeighberKioskProducts>($"{basePath}/neighbor_kiosk_products", param);
            return loadPromise.Select((Func<NeighberKioskProducts, NeighberKioskProductModel>) (d => new NeighberKioskProductModel(d)));
        }

        public static UniPromise.Promise<KioskProductModel> Exhibition(KioskProductModel kiosk, bool friendOnly)
        {
            var param = new WWWForm();
            param.AddField("basket_number", kiosk.basketNumber);
            param.AddField("mst_item_id", kiosk.mstItemId);
            param.AddField("mst_costume_id", kiosk.mstCostumeId);
            param.AddField("mst_costume_color_id", kiosk.mstCostumeColorId);
            param.AddField("amount", kiosk.amount);
            param.AddField("price", kiosk.price);
            // The bool is sent as 1 or 0 rather than as text.
            param.AddField("friend_only", friendOnly ? 1 : 0);
            // Posts to the collection path itself, carrying the basket slot and the item, costume
            // and color ids taken from the given model.
            return Post<KioskProductModel>(basePath, param);
        }

        public static UniPromise.Promise<Unit> Purchase(KioskProductModel kiosk, string userName)
        {
            var param = new WWWForm();
            param.AddField("mst_item_id", kiosk.mstItemId);
            param.AddField("mst_costume_id", kiosk.mstCostumeId);
            param.AddField("mst_costume_color_id", kiosk.mstCostumeColorId);
            param.AddField("amount", kiosk.amount);
            param.AddField("price", kiosk.price);
            // Item, costume, color, amount and price are resent alongside the id in the URL, so a
            // kiosk with id 42 goes to /api/kiosks/42/purchase.
            return Patch($"{basePath}/{kiosk.id}/purchase", param).AsUnit();
        }

        public static UniPromise.Promise<Unit> Collect(KioskProductModel kiosk)
        {
            return Patch($"{basePath}/{kiosk.id}/collect").AsUnit();
        }

        public static UniPromise.Promise<Unit> Delete(KioskProductModel kiosk)
        {
            return Delete($"{basePath}/{kiosk.id}").AsUnit();
        }

        /// <summary>
        /// 売店から廃棄
        /// </summary>
        public static UniPromise.Promise<KioskProductModel.DisposeResult> DisposeProduct(Model.MstProduct product,
            Model.MstCostumeColor mstCostumeColor, int amount)
        {
            var param = new WWWForm();
            param.AddField("mst_product_id", product.Id);
            // The color is optional; a null color sends only the product id and amount.
            if (mstCostumeColor != null)
            {
                param.AddField("mst_costume_color_id", mstCostumeColor.Id);
            }

            param.AddField("amount", amount);
            // Unlike Delete above, which removes one listing by its id, this deletes by product
            // and amount through a form and resolves to a DisposeResult.
            return Delete<KioskProductModel.DisposeResult>(basePath + "/dispose", param);
        }

        /// <summary>
        /// 売店の宝箱売りを宝箱の中身売りにしたり
        /// 売店の宝箱の中身売りを宝箱の売りにしたりする
        /// </summary>
        public static UniPromise.Promise<KioskProductModel> SwitchSellType(KioskProductModel kiosk)
        {
            return Patch<KioskProductModel>($"{basePath}/{kiosk.id}/switch_sell_type");
        }

        public static UniPromise.Promise<List<KioskPurchaseHistory>> KioskPurchaseHistory()
        {
            return Get<List<KioskPurchaseHistory>>(basePath + "/purchase_history");
        }

        /// <summary>
        /// ユーザをブロックする
        /// </summary>
        public static UniPromise.Promise<Unit> Block(int id)
        {
            var param = new WWWForm();
            param.AddField("user_id", id);
            return Patch(basePath + "/block", param).AsUnit();
        }
    }
}

/*
 * Builds a ShoppingCartItem in the grid for each cart that has a model, and shows how many of
 * those carts are rented out of the total. Each item reports rental changes back so the count is
 * recomputed. ReleaseItems stops every item's timers before the view closes.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;

public class ShoppingCartView : BaseUI {

    /// <summary>
    /// アイテムプレハブ
    /// </summary>
    [SerializeField] Prefab itemPrefab;

    /// <summary>
    /// 商品一覧表示グリッド
    /// </summary>
    [SerializeField] UIGrid grid;

    /// <summary>
    /// 出品枠数ラベル
    /// </summary>
    [SerializeField] UILabel cartCountLabel;

    /// <summary>
    /// アイテム一覧
    /// </summary>
    List<ShoppingCartItem> items;

    public void Initialize(ShoppingCart[] carts)
    {
        items = new List<ShoppingCartItem>();

        // アイテムのオブジェクトはUICenterOnChildの（衝突判定）対象なので、一番下にあってはならない
        var beseDepth = BaseDepth + 1;

        foreach (var cart in carts)
        {
            // Carts without a model are skipped, so the total below counts only the slots shown.
            if (cart.Model == null) continue;

            var item = Util.InstantiateTo<ShoppingCartItem>(grid.gameObject, itemPrefab);
            item.Initialize(cart, beseDepth);
            item.OnRentalStateChange = UpdateCartCount;
            items.Add(item);
        }

        grid.Reposition();
        UpdateCartCount();
    }

    void UpdateCartCount()
    {
        // For example, 2 rented out of 5 slots passes 2 and 5 to the label format.
        var rentingNumber = items.FindAll(s => s.cart.Model.IsRented).Count;
        var maxRentingNumber = items.Count;
        cartCountLabel.text = Localization.Format("ShoppingCartView.CartCount.RentedAndMax", rentingNumber, maxRentingNumber);
    }

    /// <summary>
    /// レンタル中アイテムのカウンター破棄とUIClose
    /// </summary>
    public void ReleaseItems()
    {
        foreach (var item in items)
        {
            item.ReleaseRemainCounter();
        }
        // Clearing the list prevents a second release from touching the same items.
        items.Clear();
        Close();
    }
}

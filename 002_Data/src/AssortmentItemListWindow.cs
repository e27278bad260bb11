/*
 * Popup listing everything inside one bundle sale. It fills the grid with one row per part and
 * then lays out the grid and rewinds the scroll view, so it opens at the top.
 */
using UnityEngine;

public class AssortmentItemListWindow : WindowUI
{
    [SerializeField]
    private Prefab contentPrefab;

    [SerializeField]
    private UILabel nameLabel;

    [SerializeField]
    private UIScrollView scrollView;

    [SerializeField]
    private UIGrid grid;

    public void Initilaize(OprAssortmentSale sale, InAppProduct product)
    {
        nameLabel.text = product.title;
        CreateContent(sale);
        // Runs after every row is instantiated, so the grid lays out all of them before the scroll
        // position is reset.
        grid.Reposition();
        scrollView.ResetPosition();
    }

    private void CreateContent(OprAssortmentSale sale)
    {
        // Row order is fixed: base crystals, bonus crystals, coins when money is positive, and
        // then each bundled item in list order.
        var inAppProduct = Model.MstInAppProduct.FindByProductID(sale.productId);
        var crystalItem = contentPrefab.InstantiateTo<AssortmentItemListContent>(grid.transform);
        crystalItem.InitializeForCrystal(inAppProduct.Amount, false);

        // Unlike the coin row, the bonus row is added whatever its amount.
        var crystalBonusItem = contentPrefab.InstantiateTo<AssortmentItemListContent>(grid.transform);
        crystalBonusItem.InitializeForCrystal(inAppProduct.BonusAmount, true);

        if (sale.money > 0)
        {
            var coinItem = contentPrefab.InstantiateTo<AssortmentItemListContent>(grid.transform);
            coinItem.InitializeForMoney(sale.money);
        }

        foreach (var item in sale.assortmentItems)
        {
            var content = contentPrefab.InstantiateTo<AssortmentItemListContent>(grid.transform);
            content.InitializeForMstItem(item);
        }
    }
}

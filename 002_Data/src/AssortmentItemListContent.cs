/*
 * A single row in the bundle contents list. Each initializer switches on exactly one of three
 * visuals (item icon, crystal icon or coin icon) and hides the other two. This lets one prefab
 * serve every kind of row, and all kinds share the same localized amount format.
 */
using UnityEngine;

public class AssortmentItemListContent : MonoBehaviour
{
    [SerializeField]
    private ProductItemIcon icon;

    [SerializeField]
    private GameObject crystalIcon;

    [SerializeField]
    private GameObject coinIcon;

    [SerializeField]
    private UILabel nameLabel;

    [SerializeField]
    private UILabel amountLabel;

    public void InitializeForMstItem(OprAssortmentItem item)
    {
        icon.gameObject.SetActive(true);
        coinIcon.SetActive(false);
        crystalIcon.SetActive(false);

        // Assumes the item id exists in the item master, because the result is used without a null
        // check.
        var mstItem = Model.MstItem.FindById(item.mstItemId);
        icon.Initialize(mstItem);
        nameLabel.text = mstItem.Name;
        amountLabel.text = Localization.Format("CrystalChargeView.AssortmentListWindow.Content", item.amount);
    }

    public void InitializeForCrystal(int amount, bool isBonus)
    {
        icon.gameObject.SetActive(false);
        coinIcon.SetActive(false);
        crystalIcon.SetActive(true);

        // The bonus flag only picks the name text; the crystal icon and amount format are the same
        // for both.
        nameLabel.text = (isBonus) ? Localization.Format("AssortmentContent.CrystalBonusName") : Localization.Format("AssortmentContent.CrystalName");
        amountLabel.text = Localization.Format("CrystalChargeView.AssortmentListWindow.Content", amount);
    }

    public void InitializeForMoney(int amount)
    {
        icon.gameObject.SetActive(false);
        coinIcon.SetActive(true);
        crystalIcon.SetActive(false);
        icon.gameObject.SetActive(false);
        nameLabel.text = Localization.Format("AssortmentContent.CoinName");

        amountLabel.text = Localization.Format("CrystalChargeView.AssortmentListWindow.Content", amount);
    }
}

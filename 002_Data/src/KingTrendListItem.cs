/*
 * One row of the trend bonus list. It looks up the shop for the trend's facility to get the name
 * and image, and compares how many of that facility the user owns with the trend's maximum.
 */
using UnityEngine;

public class KingTrendListItem : MonoBehaviour
{
    [SerializeField] private UILabel nameLabel;
    [SerializeField] private UILabel pointLabel;
    [SerializeField] private UILabel countLabel;
    [SerializeField] private UILabel countMaxLabel;
    [SerializeField] private UI2DSprite decoSprite;

    public void Initialize(EvtKingTrend trend)
    {
        Model.MstShop shop = Model.MstShop.FindByFacilityID(trend.mstFacilityId);

        nameLabel.text = shop.Name;

        // The sprite arrives through a callback, so the image may appear after the labels are set.
        SingletonBehaviour<AssetManager>.Instance.Get<Sprite>(shop.ImagePath, (sprite) => {
            decoSprite.sprite2D = sprite;
        });

        int count = Game.User.AmountOfHavingFacility(trend.mstFacilityId);
        SetPointLabel(trend);
        SetCountLabel(count, trend.amountMax);
    }

    void SetPointLabel(EvtKingTrend trend)
    {
        if (trend.IsPointType)
        {
            // A point trend of 5 shows "+5pt".
            pointLabel.text = trend.point.ToString("+0pt");
        }
        else
        {
            // The "%" specifier multiplies by 100, so a rate of 0.125 shows "+12.5%" and 0.1 shows
            // "+10%".
            pointLabel.text = trend.rate.ToString("+0.##%");
        }
    }

    void SetCountLabel(int count, int countMax)
    {
        // Below the maximum, for example 3 of 5, the normal label shows "3/5". At or above the
        // maximum the same text goes to the separate max label instead.
        if (count < countMax)
        {
            countLabel.gameObject.SetActive(true);
            countMaxLabel.gameObject.SetActive(false);
            countLabel.text = string.Format("{0}/{1}", count, countMax);
        }
        else
        {
            countLabel.gameObject.SetActive(false);
            countMaxLabel.gameObject.SetActive(true);
            countMaxLabel.text = string.Format("{0}/{1}", count, countMax);
        }
    }
}

/*
 * Shows one reward cell: either the rank icon or a sprite icon, plus an amount label. For non-rank
 * cells the sprite is chosen by drop type, checked in the order money, crystal, item. The icon
 * loader is created on first use and then reused.
 */
using UnityEngine;

public class LayoutCutWeedsRewardItem : MonoBehaviour
{
    [SerializeField] UI2DSprite iconSprite;
    [SerializeField] UILabel amountLabel;
    [SerializeField] GameObject rankIcon;

    Model.MstObstacleDrop drop;
    int amount;
    SpriteIconLoader iconLoader;
    bool isRankIcon;

    public void Initialize(bool isRankIcon, int amount, Model.MstObstacleDrop drop = null)
    {
        this.isRankIcon = isRankIcon;
        this.drop = drop;
        this.amount = amount;
        UpdateView();
    }

    void UpdateView()
    {
        GenerateIcon();
        UpdateAmountLabel();
    }

    void GenerateIcon()
    {
        if (isRankIcon)
        {
            SwitchIcon(isRankIcon);
        }
        else
        {
            SwitchIcon(isRankIcon);
            // The drop is dereferenced here, so non-rank cells need a drop; the null default in
            // Initialize fits only rank cells. A drop with none of the three fields set leaves the
            // sprite unloaded.
            if (drop.Money != null)
            {
                if (iconLoader == null) iconLoader = new SpriteIconLoader(iconSprite, SpriteIconLoader.LoadingIconType.Mini);
                iconLoader.Load("Icons/Item/Coin_0000");
            }
            else if (drop.Crystal != null)
            {
                if (iconLoader == null) iconLoader = new SpriteIconLoader(iconSprite, SpriteIconLoader.LoadingIconType.Mini);
                iconLoader.Load("Icons/Item/Crystal_0000");
            }
            else if (drop.MstItem != null)
            {
                if (iconLoader == null) iconLoader = new SpriteIconLoader(iconSprite, SpriteIconLoader.LoadingIconType.Mini);
                iconLoader.Load(drop.MstItem.ImagePath);
            }
        }
    }

    void UpdateAmountLabel()
    {
        amountLabel.text = amount.ToString();
    }

    void SwitchIcon(bool isRankIcon)
    {
        // Exactly one of the two icons is active at a time.
        rankIcon.SetActive(isRankIcon);
        iconSprite.gameObject.SetActive(!isRankIcon);
    }
}

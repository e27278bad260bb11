/*
 * Shows one purchasable lucky bag with its name, crystal price, localized amount and image, and
 * passes that bag to onBuy when its buy button fires.
 */
using System;
using UnityEngine;

public class LuckyBagItem : MonoBehaviour
{
    [SerializeField] UILabel nameLabel;
    [SerializeField] UILabel priceLabel;
    [SerializeField] UILabel productValueLabel;
    public UI2DSpriteLoader loader;

    EvtLuckyBag bag;

    public Action<EvtLuckyBag> onBuy;

    public void Initialize(EvtLuckyBag bag)
    {
        this.bag = bag;

        nameLabel.text = bag.name;
        priceLabel.text = bag.crystal.ToString();
        productValueLabel.text = Localization.Format("LuckyBagItem.ProductUnit", bag.amount);
        loader.Load(bag.assetPath);
        loader.Depth = 500;
    }

    public void OnBuy()
    {
        // onBuy must be set before this runs; LuckyBagView assigns it right after Initialize.
        onBuy(bag);
    }
}

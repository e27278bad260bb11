/*
 * Shows a sale announcement in which a butler avatar rings a bell, along with a localized
 * maximum-discount text chosen by sale type. It can also open the crystal charge window preset to
 * the same sale. Initilize should run before Start, because Start reads the type to pick the text;
 * if it is never called, type keeps its default value, TimeSale. When the charge window
 * disappears, this window closes only if a charge was made.
 */
using UnityEngine;
using System;

public class SaleAnnouncementWindow : WindowUI {
    public enum Type {
        TimeSale,
        AssortmentSale,
    }

    /// <summary>
    /// Created on the first button click and kept, so later clicks do nothing while it is set.
    /// </summary>
    CrystalChargeWindow chargeWindow;

    Type type;
    [SerializeField] UIAvatarView avatarView;
    [SerializeField] UILabel discountLabel;
    [SerializeField] UILabel shadowLabel;

    public void Initilize(Type type) {
        this.type = type;
    }

    void Start() {
        avatarView.Load(DummyAvatarModelFactory.Butler());
        // The avatar plays the idle animation named Bell.
        avatarView.Control.ChangeAnimation(AnimationRequest.Avatar.Idle("Bell"));

        var discountPercentage = "";
        switch (type) {
            case Type.TimeSale:
                discountPercentage = Localization.Format("TimeSaleAnnouncementWindow.Discount", new object[]{ OprTimeSale.MaxDiscountPercentage() });
                break;
            case Type.AssortmentSale:
                // Formats the discount with group separators, e.g. 12000 becomes "12,000" under a
                // culture that uses commas.
                var max = string.Format ("{0:#,0}", OprAssortmentSale.MaxDiscount());
                discountPercentage = Localization.Format ("AnnouncementWindow.Assortment.Text", new object[]{ max });
                break;
        }

        discountLabel.text = discountPercentage;
        // The shadow label is optional and, when assigned, mirrors the main text.
        if (shadowLabel != null) shadowLabel.text = discountPercentage;
    }

    // CrystalChargeボタンが押された時
    public void OnCrystalWindowButtonClick() {
        if (chargeWindow == null) {
            chargeWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<CrystalChargeWindow>();
            // Close only follows a successful charge; dismissing the charge window without
            // charging leaves this announcement open.
            chargeWindow.OnDisappeared = () => {
                if (chargeWindow.Charged) {
                    Close();
                }
            };
            // Presets the charge window to the sale this announcement was created for.
            switch (type) {
                case Type.TimeSale:
                    chargeWindow.ForceTimeSale();
                    break;
                case Type.AssortmentSale:
                    chargeWindow.ForceAssortmentSale ();
                    break;
            }
        }
    }
}

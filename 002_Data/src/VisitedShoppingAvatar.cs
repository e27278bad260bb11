/*
 * A visiting shopper avatar placed at the centre of its area. Tapping it at home opens the
 * shopping window for Shopper, and a sale plays the completion animation on the avatar.
 */
using UnityEngine; 

public class VisitedShoppingAvatar : VisitedAvatar
{
    public VisitingShopperModel Shopper { get; set; }
    
    public override void Initialize(AvatarControl control, Vector2 startPos, float sizeU, float sizeV)
    {
        base.Initialize(control, startPos, sizeU, sizeV);
        Control.SetVisitedShopper(CalcStartPos());
        Control.ChangeLayerByAttribute();
    }

    public bool IsPurchased
    {
        // Shopper must be assigned before this is read.
        get { return Shopper.Purchased; }
    }

    override public void OnTap(bool isHome)
    {
        if (!isHome)
        {
            return;
        }

        var window = SingletonBehaviour<UIManager>.Instance.PresentUI<ShoppingAvatarWindow>("ShoppingAvatarWindow");
        window.Initialize(Shopper);
        window.onSold = () =>
        {
            Control.OverrideAnimation("ShoppingComplete");
        };
    }
}

/*
 * Shows a kiosk facility whose effect icons appear only on a neighbor's farm that has kiosk
 * products. A tap opens one kiosk window, either directly when visiting or through the kiosk
 * tutorial hook at home.
 */
using UnityEngine;

public class KioskFacillity : FacilityBase
{
    [SerializeField]
    SpriteRenderer[] effectIcons;

    KioskWindow window;
    
    public override void Start()
    {
        base.Start();

        if (SceneContext.IsHome)
        {
            SetActiveEffect(false);
        }
        else
        {
            // Away from home the current user is read as a neighbor to check for kiosk products.
            var user = IngameController.Instance.User as NeighborUserModel;
            SetActiveEffect(user.KioskProductExist);
        }
    }

    public override void OnTap(bool isHome)
    {
        base.OnTap(isHome);

        if (!isHome)
        {
            if (window == null)
            {
                window = SingletonBehaviour<UIManager>.Instance.PresentUI<KioskWindow>("KioskWindow");
                window.Initialize(Model);
            }
            return;
        }

        SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.ActivateKiosk,
            () =>
            {
                if (window == null)
                {
                    window = SingletonBehaviour<UIManager>.Instance.PresentUI<KioskWindow>("KioskWindow");
                    window.Initialize(Model);
                }
            });
    }

    protected override void UpdateOrders()
    {
        base.UpdateOrders();
        foreach (var icon in effectIcons)
        {
            // Icons draw one order above the facility so they stay in front of it.
            icon.sortingOrder = OrderInLayer + 1;
        }
    }

    /// <summary>
    /// エフェクト表示を切り替える
    /// </summary>
    public void SetActiveEffect(bool isActive)
    {
        foreach (var icon in effectIcons)
        {
            icon.enabled = isActive;
        }
    }
}

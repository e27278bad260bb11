/*
 * Opens the configured inventory UI when tapped at home, after any pending inventory tutorial
 * step. The window reference is kept, so repeated taps do not open a second copy while one exists.
 */
using UnityEngine;

/// <summary>
/// Inventory facility.
/// </summary>
public class InventoryFacility : RankUpFacilityBase {
    [SerializeField]
    string ui;
    BaseUI window;
    
    // @Override
    public override void OnTap(bool isHome) {
        base.OnTap(isHome);

        if (!isHome) {
            return;
        }

        SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.InventoryTap,
            () =>
            {
                if (window == null) {
                    window = SingletonBehaviour<UIManager>.Instance.PresentUI(ui);
                }
            });
    }

    // @Override
    protected override void ChangeRank(int level) {
        base.ChangeRank(level);
    }
}

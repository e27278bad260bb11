/*
 * Shows one lineup costume with its name, gender mark and one icon per color, and reports icon
 * taps upward with the costume and the tapped color.
 */
using System;
using UnityEngine;

public class LuckyBagLineupListItem : MonoBehaviour
{
    [SerializeField] Prefab costumeItemIconPrefab;
    [SerializeField] UILabel costumeNameLabel;
    [SerializeField] UIGrid grid;

    [SerializeField] GameObject maleIcon;
    [SerializeField] GameObject femaleIcon;

    private Model.MstCostume mstCostume;

    public Action<Model.MstCostume, Model.MstCostumeColor> onIconTap;

    public void Initialize(int mstCostumeId)
    {
        mstCostume = Game.Mst.Costumes.FetchById(mstCostumeId);
        costumeNameLabel.text = mstCostume.Name;

        maleIcon.SetActive(mstCostume.Gender == AvatarModel.Gender.Male);
        femaleIcon.SetActive(mstCostume.Gender == AvatarModel.Gender.Female);

        GenerateCostumeIcons();
    }

    void GenerateCostumeIcons()
    {
        // LuckyBagLineupView reuses list items and calls Initialize on them again, so old color
        // icons are removed before new ones are made.
        Util.DeleteAllChildren(grid.transform);

        // One costume model is shared by all icons; each icon differs only by its color.
        var costume = new CostumeItemModel(mstCostume);
        foreach (var mstCostumeColor in mstCostume.Colors)
        {
            var item = costumeItemIconPrefab.InstantiateTo<InventoryCostumeItem>(grid.transform);
            item.Initialize(costume, mstCostumeColor);

            // アイコンに表示しない
            item.EnabledAmountLabel = false;
            item.EnabledGenderIcon  = false;

            item.onTap        = OnIconTap;
        }

        grid.repositionNow = true;
        grid.Reposition();
    }

    void OnIconTap(Model.MstCostumeColor mstCostumeColor)
    {
        // Taps are dropped when no listener is set.
        if(onIconTap != null)
        {
            onIconTap(mstCostume, mstCostumeColor);
        }
    }
}

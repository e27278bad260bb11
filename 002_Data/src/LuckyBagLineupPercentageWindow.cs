/*
 * Lists each costume of the selected lucky bag with its drawing percentage in a scrolling grid.
 * The caller passes lineups already loaded and the index of the bag whose name heads the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class LuckyBagLineupPercentageWindow : WindowUI
{
    [SerializeField] Prefab listItemPrefab;
    [SerializeField] GameObject closeObject;
    [SerializeField] UIGrid grid;
    [SerializeField] UIScrollView scrollView;
    [SerializeField] UILabel lineupNameLabel;

    protected override void OnAppear()
    {
        base.OnAppear();

        closeObject.SetActive(true);
    }

    public void Initialize(List<LuckyBagLineupModel> lineups, int currentLuckyBagIndex)
    {
        lineupNameLabel.text = Game.Evt.luckyBagSale.luckyBags[currentLuckyBagIndex].name;
        // Rows from an earlier Initialize are removed first.
        Util.DeleteAllChildren(grid.transform);

        var index = 0;
        foreach (var lineup in lineups)
        {
            var item = listItemPrefab.InstantiateTo<LuckyBagLineupPercentageListItem>(grid.gameObject.transform);
            item.Initialize(lineup.MstCostumeId, lineup.Percentage);

            // UIGridでは並び順を制御できないため、本来GameObjectが持っているname要素に加えて
            item.gameObject.name = index.ToString("D4") + "_" + item.gameObject.name;
            ++index;
        }
        grid.repositionNow = true;
        grid.Reposition();

        scrollView.ResetPosition();
    }
}

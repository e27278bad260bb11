/*
 * Lists every trend bonus in a scroll grid and shows the summed point bonus and summed rate bonus.
 * Initialize rebuilds the rows first and then sets the two totals. Each total label is shown only
 * if at least one trend of its kind exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class KingTrendView : NavigationUI
{
    [SerializeField] Prefab itemPrefab;
    [SerializeField] UIScrollView scrollView;
    [SerializeField] UIGrid grid;

    [SerializeField] UIGrid bonusGrid;
    [SerializeField] UILabel pointLabel;
    [SerializeField] UILabel percentageLabel;

    public void Initialize(List<EvtKingTrend> trends)
    {
        GenerateItems(trends);

        if (trends.Exists(t => t.IsPointType))
        {
            pointLabel.gameObject.SetActive(true);
            // Uses the same "+0pt" format as the row labels, so a total of 12 shows "+12pt".
            pointLabel.text = EvtKingTrend.TotalPoint(trends).ToString("+0pt");
        }
        else
        {
            pointLabel.gameObject.SetActive(false);
        }

        if (trends.Exists(t => t.IsRateType))
        {
            percentageLabel.gameObject.SetActive(true);
            // The rate total is formatted as a percentage, so 0.25 shows "+25%".
            percentageLabel.text = EvtKingTrend.TotalRate(trends).ToString("+0.##%");
        }
        else
        {
            percentageLabel.gameObject.SetActive(false);
        }

        // The bonus grid is laid out again after the labels are toggled, so a hidden label leaves
        // no gap.
        bonusGrid.Reposition();

    }

    private void GenerateItems(List<EvtKingTrend> trends)
    {
        // Old rows are removed first, so calling Initialize again replaces the list instead of
        // adding to it.
        Util.DeleteAllChildren(grid.transform);

        for (int i = 0; i < trends.Count; i++)
        {
            InstantiateItem(i, trends[i]);
        }

        grid.Reposition();

        // After the grid layout, the scroll view is reset to start at the top of the list.
        scrollView.contentPivot = UIWidget.Pivot.Top;
        scrollView.ResetPosition();
    }

    private GameObject InstantiateItem(int index, EvtKingTrend trend)
    {
        var item = itemPrefab.InstantiateTo<KingTrendListItem>(grid.transform);
        // Names are zero-padded to three digits, for example index 7 becomes "item007".
        item.gameObject.name = string.Format ("item{0:000}", index);
        item.Initialize(trend);
        return item.gameObject;
    }

}

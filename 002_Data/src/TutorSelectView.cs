/*
 * Builds the scrollable tutor list: it clears the grid, instantiates one item per tutor in the
 * master data, lays them out, and scrolls back to the top.
 */
using UnityEngine;

public class TutorSelectView : BaseUI {

    [SerializeField] private Prefab itemPrefab;
    [SerializeField] private UIScrollView scrollView;
    [SerializeField] private UIGrid grid;


    private const int OneTimeDisplayList = 4;


    public void InitializeView()
    {
        this.GenerateItems();
    }

    void GenerateItems()
    {
        // Clearing first keeps repeated InitializeView calls from stacking duplicate rows.
        Util.DeleteAllChildren(grid.transform);

        foreach (var mst in Game.Mst.Tutors)
        {
            this.InstantiateItem(mst);
        }

        this.grid.Reposition();

        scrollView.contentPivot = UIWidget.Pivot.Top;
        scrollView.ResetPosition();
    }

    private GameObject InstantiateItem(Model.MstTutor mst)
    {
        var item = Util.InstantiateTo<TutorSelectItem>(grid.gameObject, itemPrefab);
        // The 000 pattern does not apply to a string, so the object is named "item" followed by
        // the tutor name as is.
        item.gameObject.name = string.Format("item{0:000}", mst.Name);

        item.Initialize(mst);

        return item.gameObject;
    }


}

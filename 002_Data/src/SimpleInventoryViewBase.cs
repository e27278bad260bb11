/*
 * Lists a facility's items in a scrolling grid; subclasses supply the facility, the item list and
 * the count. Start first shows the count without animation. UpdateView then moves the bar toward
 * the current values, rebuilds the grid from scratch and resets the scroll position.
 */
using System.Collections.Generic;
using UnityEngine;
using Tutorial;
using Model;

public abstract class SimpleInventoryViewBase : InventoryBase
{
  [SerializeField]
  protected Prefab inventoryItemPrefab;
  [SerializeField]
  protected UIGrid grid;
  [SerializeField]
  protected UIScrollView scrollView;

  protected abstract List<ItemModel> items { get; }
  protected abstract int itemCount { get; }

  /// <summary>
  /// 開始
  /// </summary>
  protected virtual void Start()
  {
    NavigationBar.SetValue(itemCount, Facility.Capacity);
    NavigationBar.SetTitle(Facility.MstFacility.Name + "：");

    UpdateView();
  }

  /// <summary>
  /// ビューを更新する
  /// </summary>
  protected override void UpdateView()
  {
    NavigationBar.SetTarget(itemCount, Facility.Capacity);
    NavigationBar.UpdateView();

    Util.DeleteAllChildren(grid.transform);

    foreach (var item in items)
    {
      // Items with zero stock are left out of the grid, although itemCount is still what the bar
      // displays.
      if (item.amount == 0)
      {
        continue;
      }

      var inventory = inventoryItemPrefab.InstantiateTo<InventoryItem>(grid.transform);
      // Each child is named by its item id padded to four digits; for example, id 7 becomes 0007.
      inventory.gameObject.name = string.Format("{0:0000}", item.mstItemId);
      inventory.Initialize(item);
    }

    grid.Reposition();
    scrollView.ResetPosition();
  }
}

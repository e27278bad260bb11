/*
 * Builds the product picker's scroller and header. A public Initialize filters the player's items,
 * or takes the available costumes, into view models. The private Initialize fills the scroller's
 * holders and registers InitForItemAtIndex, which refills holders as they are recycled during
 * scrolling. Cell taps and long presses are forwarded through onSelectItem and onLongPressItem.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

/// 商品陳列ウィンドウ内の、スクローラ以外の部分
public class KioskItemSelectView : MonoBehaviour
{

	#region property

    [SerializeField]
    Prefab inventoryItemPrefab;
	[SerializeField]
    UILabel titleLabel;
    [SerializeField]
    UILabel numLabel;
    [SerializeField]
    UISlider itemBar;
	[SerializeField]
	UIGrid grid;
	[SerializeField]
	UIMultiColumnRollScrollView scrollView;
	[SerializeField]
	float itemScale = 1.0f;

	List<KioskItemViewModel> kioskItems;

	public Action<KioskInventoryItem> onSelectItem;
	public Action<KioskInventoryItem, bool> onLongPressItem;

    /// 陳列された商品を表示するスクロール項目の一つがリサイクルされた時、
    /// 中身のKIVが書き換わる唯一のタイミングを外部の配置管理メソッドに知らせる
    public Action<KioskInventoryItem> onUpdateScroll;

	#endregion

	#region public method

	/// <summary>
	/// Leaves out items with zero amount and items whose product has a kiosk maximum price of 0.
	/// </summary>
	public void Initialize(string title, string inventoryText, float sliderValue, List<ItemModel> inventoryItems)
	{
		var kIVList = new List<KioskItemViewModel>();
		foreach(var item in inventoryItems) {
			// 所持数が0
			if (item.amount == 0) continue;

			// フレンドポイント交換商品や施設アップグレード等
			if (Model.MstProduct.FindByMstItem(item.Mst).KioskMaxMoney == 0) continue;

			kIVList.Add (new KioskItemViewModel (item));
		}

		Initialize (title, inventoryText, sliderValue, kIVList);
	}

	public void Initialize(string title, string inventoryText, float sliderValue, CostumeItemCollection inventoryCostumes)
	{
		var kIVList = new List<KioskItemViewModel> ();
		foreach (var item in inventoryCostumes.Avilable) {
			kIVList.Add (new KioskItemViewModel (item));
		}

		Initialize (title, inventoryText, sliderValue, kIVList);
	}

	void Initialize(string title, string inventoryText, float sliderValue, List<KioskItemViewModel> kioskItems)
	{
		this.kioskItems = kioskItems;

		// 項目として具体性を持たない骨格だけの影をスクローラに返却させる
		var tempObj = new GameObject();
		// The scroller creates holders from a blank template, which is destroyed once they exist.
		var holders = scrollView.Initialize(kioskItems.Count, tempObj, 12);
		GameObject.Destroy(tempObj);

		UpdateTitleView(title, inventoryText, sliderValue);

		// Only as many cells as there are holders are created; further data reaches them through
		// InitForItemAtIndex when holders are recycled.
		for (var i = 0; i < Mathf.Min(kioskItems.Count, holders.Count); i++)
		{
			var kioskItem = kioskItems[i];
			var kIV = (inventoryItemPrefab.InstantiateTo<KioskInventoryItem>(holders[i].transform));
			InitializeViewItem(kIV, kioskItem);
		}

		grid.repositionNow = true;
		scrollView.ResetPosition();

		// スクロール項目は描画再利用対象となるので設定
        scrollView.onUpdateItem = InitForItemAtIndex;
	}

	void UpdateTitleView(string title, string inventoryText, float sliderValue)
	{
		titleLabel.text = title;
        numLabel.text = inventoryText;
        itemBar.value = sliderValue;
	}

	void InitializeViewItem(KioskInventoryItem item, KioskItemViewModel kioskItem)
	{
		// The product master id is prefixed, zero-padded to four digits, to the cell name, e.g. 7
		// becomes 0007_.
		item.name = string.Format("{0:0000}_{1}", kioskItem.MstId, item.name);
		item.transform.localScale = new Vector3(itemScale, itemScale, 1);

		item.Initialize(kioskItem);
		item.OnTap = OnSelectItem;
		item.OnLongPress = OnLongPressItem;
	}

	/// <summary>
	/// Holder i shows kioskItems[index + i]; holders past the end of the data, or holding no cell,
	/// are hidden. With index 24, 8 holders and 30 items, holders 0 to 5 show items 24 to 29 and
	/// holders 6 and 7 are hidden.
	/// </summary>
	void InitForItemAtIndex(int index, List<Transform> transforms)
	{
        for (int i = 0; i < transforms.Count; i++)
        {
			var checkIndex = index + i;
			var items = transforms[i].GetComponentsInChildren<KioskInventoryItem>(true);
            if (checkIndex < kioskItems.Count && items.Length > 0)
            {
                transforms[i].gameObject.SetActive(true);
                InitializeViewItem(items[0], kioskItems[checkIndex]);

                if (onUpdateScroll != null)
                {
                    onUpdateScroll(items[0]);
                }
            }
            else
            {
                transforms[i].gameObject.SetActive(false);
            }
        }
	}

    // 商品を選択した時
	void OnSelectItem(KioskInventoryItem item)
	{
        if (onSelectItem != null)
        {
            onSelectItem(item);
        }
	}

	void OnLongPressItem(KioskInventoryItem item, bool isDown)
	{
        if (onLongPressItem != null)
        {
            onLongPressItem(item, isDown);
        }
	}

	#endregion
}

/*
 * Shows an item or costume icon for an order's required materials. Pressing it opens a detail
 * popup next to it, and releasing it or disabling the object closes that popup. The last SetIcon
 * call decides which kind of popup opens. Popups are added as children of the nearest BaseUI above
 * this object, two depth steps above that UI.
 */
using UnityEngine;
using Model;

public class OrderBoardConsumptionItem : MonoBehaviour
{
	public GameObject CheckIcon;
	public UI2DSprite ItemIcon;
	public UILabel NumLabel;

	/// <summary>
	/// Set by whichever SetIcon ran last; it decides whether a press opens the costume popup or the
	/// item popup.
	/// </summary>
	bool isCostume;
	MstItem mstItem;
	MstCostume mstCostume;

	BaseUI detailViewRootUI;
	CostumeDetailView costumeDetailView;
	InventoryItemDetailUI inventoryItemDetail;

	public void SetIcon(MstItem mstItem)
	{
		isCostume = false;
		this.mstItem = mstItem;
		SingletonBehaviour<AssetManager>.Instance.Get<Sprite>(mstItem.ImagePath, (s) => ItemIcon.sprite2D = s);
	}

	public void SetIcon(MstCostume mstCostume, MstCostumeColor mstCostumeColor)
	{
		this.mstCostume = mstCostume;
		isCostume = true;
		// The sprite is cleared so the previous icon is not shown while the thumbnail loads. The
		// callback checks isCostume, so a late costume sprite does not overwrite an item icon set
		// after it.
		ItemIcon.sprite2D = null;
		SingletonBehaviour<AssetManager>.Instance.Get<Sprite>(mstCostume.ThumbnailPath(mstCostumeColor), (s) => {
			if (isCostume && ItemIcon != null) {
				// アイテムの詳細画面を表示する際、非同期でコスチューム読み込むようになったので処理入れてる
				ItemIcon.sprite2D = s;
			}
		});
	}
	
	public void OnPress(bool isDown)
	{
		if (isDown) {
			if (detailViewRootUI == null) {
				// The parent BaseUI is looked up on the first press and kept for later presses.
				detailViewRootUI = GetComponentInParent<BaseUI>();
			}

			if (isCostume) {
				OpenCostumeDetailView();
			} else {
				OpenInventoryItemDetail();
			}
		} else {
			if (costumeDetailView != null) {
				costumeDetailView.Close();
			}

			if (inventoryItemDetail != null) {
				inventoryItemDetail.Close();
			}
		}
	}

	void OnDisable()
	{
		// Disabling the row during a press closes any open popup, which would otherwise stay on
		// screen because no release arrives.
		if (costumeDetailView != null) {
			costumeDetailView.Close();
		}

		if (inventoryItemDetail != null) {
			inventoryItemDetail.Close();
		}
	}

	void OpenCostumeDetailView()
	{
		// While a popup is still referenced, another press does not open a second one.
		if (costumeDetailView == null) {
			costumeDetailView = SingletonBehaviour<UIManager>.Instance.GenerateUI<CostumeDetailView>();
			detailViewRootUI.AddChild(costumeDetailView);
			costumeDetailView.Initialize(mstCostume, transform, CostumeDetailView.ShowType.Ingredient);
			costumeDetailView.ChangePivot(CostumeDetailView.Pivot.Left);
			costumeDetailView.BaseDepth = detailViewRootUI.BaseDepth + 2;
			costumeDetailView.offset.x = -40;
			costumeDetailView.Open();
		}
	}

	void OpenInventoryItemDetail()
	{
		if (inventoryItemDetail == null) {
			inventoryItemDetail = SingletonBehaviour<UIManager>.Instance.GenerateUI<InventoryItemDetailUI>();
			detailViewRootUI.AddChild(inventoryItemDetail);
			inventoryItemDetail.Initialize(mstItem, transform, new Vector3(-200, 0, 0));
			inventoryItemDetail.BaseDepth = detailViewRootUI.BaseDepth + 2;
			inventoryItemDetail.Open();
		}
	}
}

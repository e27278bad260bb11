/*
 * Shows a product thumbnail for either an item or a costume, and opens a detail popup while it is
 * pressed. SetIcon hides the sprite behind a loading icon until AssetManager delivers it. On press
 * both open methods run, but each returns unless its own master data is set and no popup is open,
 * so at most one popup appears. Releasing closes it.
 */
using UnityEngine;

public class ProductItemIcon : MonoBehaviour
{
	[SerializeField] private UI2DSprite icon;
	[SerializeField] private Vector3 detailPosition;

	private BaseUI detailUI;
	private BaseUI detailRootUI;

	// 商品はアイテム
	private Model.MstItem mstItem;
	// 商品は衣装
	private Model.MstCostume mstCostume;
	private Model.MstCostumeColor mstCostumeColor;

	public void Initialize(Model.MstItem item)
	{
		mstItem = item;
		SetIcon(mstItem.ImagePath);
	}

	public void Initialize(Model.MstCostume costume, Model.MstCostumeColor costumeColor)
	{
		mstCostume = costume;
		mstCostumeColor = costumeColor;

		SetIcon(mstCostume.ThumbnailPath(mstCostumeColor));
	}

	private void SetIcon(string imagePath)
	{
		icon.gameObject.SetActive(false);

		// The loading icon goes under the sprite's parent at the sprite's position and is
		// destroyed in the load callback, just before the sprite is shown.
		var loadingIcon = LoadingIcon.InstantiateTo(icon.transform.parent.gameObject);
		loadingIcon.transform.position = icon.transform.position;

		SingletonBehaviour<AssetManager>.Instance.Get<Sprite>(imagePath, (sprite) =>
		{
			loadingIcon.Destroy();
			icon.sprite2D = sprite;
			icon.gameObject.SetActive(true);
		});
	}

	/// <summary>
	/// NGUI calls this with true on press and false on release.
	/// </summary>
	private void OnPress(bool isPress)
	{
		if (isPress)
		{
			OpenCostumeDetailUI();
			OpenItemDetailUI();
		}
		else
		{
			CloseDetailUI();
		}
	}

	private void OpenItemDetailUI()
	{
		if (detailUI != null) return;
		if (mstItem == null) return;

		// The nearest BaseUI ancestor is found once and cached. The popup is added as its child
		// with a depth one above its maximum, so it draws on top.
		if (detailRootUI == null)
		{
			detailRootUI = GetComponentInParent<BaseUI>();
		}

		detailUI = SingletonBehaviour<UIManager>.Instance.GenerateUI<InventoryItemDetailUI>();
		detailRootUI.AddChild(detailUI);
		(detailUI as InventoryItemDetailUI).Initialize(mstItem, this.transform, detailPosition);
		detailUI.BaseDepth = detailRootUI.MaxDepth + 1;
		detailUI.Open();
	}

	private void OpenCostumeDetailUI()
	{
		if (detailUI != null) return;
		if (mstCostume == null) return;

		if (detailRootUI == null)
		{
			detailRootUI = GetComponentInParent<BaseUI>();
		}

		detailUI = SingletonBehaviour<UIManager>.Instance.GenerateUI<CostumeDetailView>();
		detailRootUI.AddChild(detailUI);
		(detailUI as CostumeDetailView).Initialize(mstCostume, this.transform, CostumeDetailView.ShowType.Description);
		(detailUI as CostumeDetailView).offset = detailPosition;
		detailUI.BaseDepth = detailRootUI.MaxDepth + 1;
		detailUI.Open();
	}

	private void CloseDetailUI()
	{
		if (detailUI != null)
		{
			detailUI.Close();
		}
	}
}

/*
 * List cell for a shop item, a costume or the princess entry. Each Initialize variant clears the
 * other kind's model and sizes the box collider, and the costume and princess variants reuse a
 * single costume view that is instantiated on first need. Taps are forwarded through OnTap, and
 * long presses on costume cells through OnLongPress, with true on start and false on end.
 */
using UnityEngine;

public class ShoppingItem : MonoBehaviour
{
	public System.Action<ShoppingItem> OnTap;
	public System.Action<ShoppingItem, bool> OnLongPress;

	[SerializeField]
	private InventoryItem inventoryItem;

	[SerializeField]
	private Prefab costumeItemPrefab;
	[SerializeField]
	private GameObject costumeItemPos;

	[SerializeField]
	private GameObject selectItem;

	[SerializeField]
	private UILongPress longPress;

	private InventoryCostumeItem inventoryCostume;

	public ItemModel Item { get; private set; }

	public CostumeItemModel CostumeItem { get; private set; }

	public void Initialize(ItemModel item, Vector2 colliderSize)
	{
		this.CostumeItem = null;
		this.Item = item;
		this.inventoryItem.Initialize(item);
		// Long press starts disabled here and in InitializePrincess. OnPress re-enables it on the
		// next release, while the costume variant leaves its current state.
		this.longPress.enabled = false;
		AdjustCollider(colliderSize);
	}

	public void Initialize(CostumeItemModel costumeItem, Vector2 colliderSize)
	{
		this.inventoryItem.Initialize((ItemModel)null);
		this.inventoryItem.SetAmountLabelText(string.Empty);
		this.Item = null;
		this.CostumeItem = costumeItem;
		this.InstantiateCostumeItem();
		this.inventoryCostume.Initialize(costumeItem);
		AdjustCollider(colliderSize);
	}

	public void InitializePrincess(Vector2 colliderSize)
	{
		this.inventoryItem.Initialize((ItemModel)null);
		this.inventoryItem.SetAmountLabelText(string.Empty);
		this.Item = null;
		this.CostumeItem = null;
		this.InstantiateCostumeItem();
		this.inventoryCostume.InitializePrincess();
		this.longPress.enabled = false;
		AdjustCollider(colliderSize);
	}

	private void AdjustCollider(Vector2 size)
	{
		BoxCollider collider = GetComponent<BoxCollider>();
		collider.size = new Vector3(size.x, size.y, 1);
	}

	public void SelectItem()
	{
		if (this.OnTap != null) { this.OnTap(this); }
	}

	public void SetActiveSelectCursor(bool isActive)
	{
		this.selectItem.SetActive(isActive);
	}

	private InventoryCostumeItem InstantiateCostumeItem()
	{
		if (this.inventoryCostume == null)
		{
			inventoryCostume = Util.InstantiateTo<InventoryCostumeItem>(this.costumeItemPos, this.costumeItemPrefab);
		}
		return inventoryCostume;
	}

	private bool longPressing;

	public void LongPressEvent(float pressedTime)
	{
		// Only costume cells report long presses; the flag lets a release or a drag send the
		// matching false.
		if (this.CostumeItem == null) { return; }
		this.longPressing = true;
		if (this.OnLongPress != null) { this.OnLongPress(this, true); }
	}

	private void OnPress(bool isDown)
	{
		if (!isDown)
		{
			if (longPressing)
			{
				longPressing = false;
				if (this.OnLongPress != null) { this.OnLongPress(this, false); }
			}
			this.longPress.enabled = true;
		}
	}

	private void OnDrag()
	{
		if (longPressing)
		{
			longPressing = false;
			if (this.OnLongPress != null) { this.OnLongPress(this, false); }
		}
		// Dragging ends any long press and disables detection until the next release re-enables
		// it.
		this.longPress.enabled = false;
	}
}

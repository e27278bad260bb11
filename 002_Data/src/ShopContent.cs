/*
 * Base for a shop list cell. Initialize binds a shop entry and routes the icon's drop, drag and
 * press callbacks through virtual handlers to the public delegates the list owner sets. The
 * handlers and subclasses read mstShop, which only Initialize sets.
 */
using UnityEngine;

public abstract class ShopContent : MonoBehaviour
{
	[SerializeField] protected UILabel numLabel = null;
	[SerializeField] protected ShopItemIcon itemIcon = null;
	[SerializeField] protected GameObject actionIcon = null;

	public System.Action<Model.MstShop, Vector3> OnSelect;
	public System.Action<ShopContent> OnDragStart;
	public System.Action<ShopContent> OnDragRelease;
	public System.Action<bool>OnPress;

	public Model.MstShop mstShop { get; private set; }
	public Model.MstFacility mstFacility { get; private set; }

	public abstract bool UpdateVisual();

	public virtual void Initialize(Model.MstShop mstShop)
	{
		this.mstShop = mstShop;
		mstFacility = mstShop.MstFacility;

		itemIcon.MstShop = mstShop;
		itemIcon.OnDrop = OnFieldDrop;
		itemIcon.OnDragStart = OnIconDragStart;
		itemIcon.OnDragRelease = OnIconDragRelease;
		itemIcon.OnIconPress = OnIconPress;
	}

	protected virtual void OnFieldDrop()
	{
		Vector3 localPos = UICamera.mainCamera.WorldToScreenPoint(itemIcon.transform.position);
		localPos = SingletonBehaviour<IngameCamera>.Instance.Camera.ScreenToWorldPoint(localPos);

		if (OnSelect != null)
		{
			OnSelect(this.mstShop, localPos);
		}
	}

	protected virtual void OnIconDragStart()
	{
		OnDragStart(this);
	}

	protected virtual void OnIconDragRelease()
	{
		OnDragRelease(this);
	}

	public virtual void Release()
	{
		itemIcon.ForceRelease();
	}

	public virtual void SetPurchaseActive(bool enable)
	{
		itemIcon.SetPurchaseActive(enable);
	}

	public virtual void OnIconPress(bool isPressed)
	{
		if (OnPress != null)
		{
			OnPress(isPressed);
		}
	}
}

/*
 * Draggable shop icon. A drag that heads right by at least the calibration radius counts as a drop
 * onto the field, while a drag that leaves the rightward cone snaps back. Owners hook in through
 * the OnDrop, OnDragStart, OnDragRelease and OnIconPress delegates.
 */
using UnityEngine;

public class ShopItemIcon : UIDragDropItem
{
	private const float calibrationRadius = 30.0f;
	private const float calibrationAngle = 45.0f;

	private Model.MstShop mstShop;

	protected Vector3 startLocalPos;

	[SerializeField] private UI2DSprite itemIcon = null;

	private SpriteIconLoader iconLoader = null;
	private SpriteIconLoader IconLoader
	{
		get
		{
			if (this.iconLoader == null)
			{
				this.iconLoader = new SpriteIconLoader(this.itemIcon, SpriteIconLoader.LoadingIconType.Normal);
			}
			return this.iconLoader;
		}
	}

	public Model.MstShop MstShop
	{
		get
		{
			return this.mstShop;
		}
		set
		{
			this.mstShop = value;
			this.IconLoader.Load(this.mstShop.ImagePath);
		}
	}

	public System.Action OnDrop;
	public System.Action OnDragStart;
	public System.Action OnDragRelease;
	public System.Action<bool> OnIconPress;

	public void SetPurchaseActive(bool value)
	{
		// Disabling this component stops drag handling, and the collider is turned off too, so a
		// disabled icon is grayed and receives no touches.
		this.enabled = value;
		this.itemIcon.color = this.enabled ? Color.white : Color.gray;
		this.GetComponent<Collider>().enabled = value;
	}

	protected override void OnDragDropStart()
	{
		startLocalPos = mTrans.localPosition;
		base.OnDragDropStart();
		OnDragStart();
	}

	protected override void OnDragDropMove(Vector2 delta)
	{
		base.OnDragDropMove(delta);

		Vector3 diff = mTrans.localPosition - startLocalPos;
		diff.z = 0.0f;

		// Angle and radius are checked on the offset from the drag start, with z dropped. An
		// offset of (30, 20) is about 34 degrees and 36 units long, so it drops; (10, 20) is about
		// 63 degrees and snaps back.
		if (Vector3.Angle(Vector3.right, diff.normalized) < calibrationAngle)
		{
			if (diff.sqrMagnitude >= calibrationRadius * calibrationRadius)
			{
				OnFieldDrop();
			}
		}
		else
		{
			mTrans.localPosition = startLocalPos;
			OnDragEnd();
		}
	}

	protected override void OnPress(bool isPressed)
	{
		base.OnPress(isPressed);
		if (OnIconPress != null)
		{
			OnIconPress(isPressed);
		}
	}

	public void ForceRelease()
	{
		OnPress(false);
		StopDragging(null);
	}

	protected virtual void OnFieldDrop()
	{
		this.ForceRelease();
		if (OnDrop != null)
		{
			OnDrop();
		}

		UIScrollView sView = this.GetComponent<UIDragScrollView>().scrollView;
		if (sView != null)
		{
			sView.Press(false);
		}
	}

	protected override void OnDragDropRelease(GameObject surface)
	{
		base.OnDragDropRelease(surface);
		mTrans.localPosition = startLocalPos;
		OnDragRelease();
	}
}

// Stand-in for NGUI's UIDragDropItem: an item that is pressed, dragged under the drag root and released onto a surface, with the steps its subclasses override.
using System.Collections.Generic;
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
	/// <summary>
	/// The items being dragged.
	/// </summary>
	public static List<UIDragDropItem> draggedItems = new List<UIDragDropItem>();

	protected Transform mTrans;
	protected Transform mParent;
	protected Collider mCollider;
	protected UIButton mButton;
	protected UIRoot mRoot;
	bool mPressed = false;
	protected bool mDragging = false;

	protected virtual void Awake()
	{
		mTrans = transform;
		mCollider = GetComponent<Collider>();
	}

	protected virtual void Start()
	{
		mButton = GetComponent<UIButton>();
	}

	/// <summary>
	/// The press message: a press may begin a drag, a release ends one.
	/// </summary>
	protected virtual void OnPress(bool isPressed)
	{
		if (!enabled) return;
		mPressed = isPressed;
		if (!isPressed && mDragging) StopDragging(null);
	}

	/// <summary>
	/// The drag-start message: a pressed item begins to be dragged.
	/// </summary>
	protected virtual void OnDragStart()
	{
		if (!enabled || !mPressed || mDragging) return;
		mDragging = true;
		OnDragDropStart();
	}

	/// <summary>
	/// The drag message: the dragged item follows the finger.
	/// </summary>
	protected virtual void OnDrag(Vector2 delta)
	{
		if (!mDragging || !enabled) return;
		OnDragDropMove(delta);
	}

	/// <summary>
	/// The drag-end message: the item is dropped. No raycast finds the surface under the finger here.
	/// </summary>
	protected virtual void OnDragEnd()
	{
		if (!enabled || !mDragging) return;
		StopDragging(null);
	}

	/// <summary>
	/// Ends the drag, dropping the item onto the surface.
	/// </summary>
	public void StopDragging(GameObject go = null)
	{
		if (!mDragging) return;
		mDragging = false;
		OnDragDropRelease(go);
	}

	/// <summary>
	/// The item leaves its parent for the drag root and takes no clicks while it is dragged.
	/// </summary>
	protected virtual void OnDragDropStart()
	{
		if (!draggedItems.Contains(this)) draggedItems.Add(this);

		if (mButton != null) mButton.isEnabled = false;
		else if (mCollider != null) mCollider.enabled = false;

		mParent = mTrans.parent;
		mRoot = NGUITools.FindInParents<UIRoot>(mParent);
		if (UIDragDropRoot.root != null) mTrans.parent = UIDragDropRoot.root;
		NGUITools.MarkParentAsChanged(gameObject);
	}

	protected virtual void OnDragDropMove(Vector2 delta)
	{
		mTrans.localPosition += (Vector3)delta;
	}

	/// <summary>
	/// The item goes back to its parent and takes clicks again.
	/// </summary>
	protected virtual void OnDragDropRelease(GameObject surface)
	{
		if (mButton != null) mButton.isEnabled = true;
		else if (mCollider != null) mCollider.enabled = true;

		if (mParent != null) mTrans.parent = mParent;
		NGUITools.MarkParentAsChanged(gameObject);
		OnDragDropEnd();
	}

	protected virtual void OnDragDropEnd()
	{
		draggedItems.Remove(this);
	}
}

// Stand-in for NGUI's UIScrollView: moves its content under its panel's clip region, by drag amount or by offset, and keeps its scroll bars in step.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
		Custom,
	}

	public Movement movement = Movement.Horizontal;

	/// <summary>
	/// Which point of the content lines up with the same point of the view on ResetPosition.
	/// </summary>
	public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;

	protected Transform mTrans;
	protected UIPanel mPanel;
	protected Bounds mBounds;
	protected bool mCalculatedBounds = false;

	[SerializeField] UIProgressBar mHorizontalScrollBar;

	protected virtual void Awake()
	{
		mTrans = transform;
		mPanel = GetComponent<UIPanel>();
	}

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	Transform cachedTransform
	{
		get
		{
			if (mTrans == null) mTrans = transform;
			return mTrans;
		}
	}

	/// <summary>
	/// The scroll bar of the horizontal axis; the view's own, made blank the first time it is asked for when none was given.
	/// </summary>
	public UIProgressBar horizontalScrollBar
	{
		get
		{
			if (mHorizontalScrollBar == null) mHorizontalScrollBar = MakeScrollBar("Horizontal Scroll Bar");
			return mHorizontalScrollBar;
		}
		set { mHorizontalScrollBar = value; }
	}

	UIProgressBar MakeScrollBar(string name)
	{
		var go = new GameObject(name);
		go.layer = gameObject.layer;
		go.transform.SetParent(cachedTransform, false);
		var bar = go.AddComponent<UIScrollBar>();
		bar.value = 0f;
		return bar;
	}

	bool canMoveHorizontally { get { return movement != Movement.Vertical; } }

	bool canMoveVertically { get { return movement != Movement.Horizontal; } }

	/// <summary>
	/// The bounds of the widgets under the view, in the view's space; measured when first asked for after a reset.
	/// </summary>
	public virtual Bounds bounds
	{
		get
		{
			if (!mCalculatedBounds)
			{
				mCalculatedBounds = true;
				mBounds = NGUIMath.CalculateRelativeWidgetBounds(cachedTransform, false);
			}
			return mBounds;
		}
	}

	/// <summary>
	/// The range the clip centre may take on each axis so that the view stays on the content:
	/// x and y for the left and right ends, z and w for the top and bottom ends.
	/// </summary>
	Vector4 ScrollRange(Vector4 clip)
	{
		var b = bounds;
		float hx = clip.z * 0.5f;
		float hy = clip.w * 0.5f;
		float left = b.min.x + hx;
		float right = b.max.x - hx;
		float top = b.max.y - hy;
		float bottom = b.min.y + hy;
		if (right < left) right = left;
		if (bottom > top) bottom = top;
		return new Vector4(left, right, top, bottom);
	}

	/// <summary>
	/// Moves the content by the given amount, and the clip region the opposite way so that it stays in place.
	/// </summary>
	public void MoveRelative(Vector3 relative)
	{
		cachedTransform.localPosition += relative;
		var co = panel.clipOffset;
		co.x -= relative.x;
		co.y -= relative.y;
		panel.clipOffset = co;
		UpdateScrollbars();
	}

	/// <summary>
	/// Scrolls so that the view shows the content at the given fractions: 0 the left (top) end, 1 the right (bottom) end.
	/// </summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		var clip = panel.finalClipRegion;
		var range = ScrollRange(clip);
		float cx = canMoveHorizontally ? Mathf.Lerp(range.x, range.y, x) : clip.x;
		float cy = canMoveVertically ? Mathf.Lerp(range.z, range.w, y) : clip.y;

		var relative = new Vector3(clip.x - cx, clip.y - cy, 0f);
		cachedTransform.localPosition += relative;
		var co = panel.clipOffset;
		co.x -= relative.x;
		co.y -= relative.y;
		panel.clipOffset = co;

		if (updateScrollbars) UpdateScrollbars();
	}

	/// <summary>
	/// Measures the content again and scrolls to its start, as set by the content pivot.
	/// </summary>
	public void ResetPosition()
	{
		mCalculatedBounds = false;
		var pv = NGUIMath.GetPivotOffset(contentPivot);
		SetDragAmount(pv.x, 1f - pv.y, true);
	}

	/// <summary>
	/// Scrolls to where the scroll bars stand; the vertical axis, which has none here, stays where it is.
	/// </summary>
	public void UpdatePosition()
	{
		var amount = GetDragAmount();
		if (mHorizontalScrollBar != null) amount.x = mHorizontalScrollBar.value;
		SetDragAmount(amount.x, amount.y, false);
	}

	/// <summary>
	/// Sets the scroll bar to how far the view is scrolled.
	/// </summary>
	public void UpdateScrollbars(bool recalculateBounds)
	{
		UpdateScrollbars();
	}

	public void UpdateScrollbars()
	{
		var amount = GetDragAmount();
		if (mHorizontalScrollBar != null) mHorizontalScrollBar.value = amount.x;
	}

	Vector2 GetDragAmount()
	{
		var clip = panel.finalClipRegion;
		var range = ScrollRange(clip);
		float x = range.y > range.x ? (clip.x - range.x) / (range.y - range.x) : 0f;
		float y = range.z > range.w ? (range.z - clip.y) / (range.z - range.w) : 0f;
		return new Vector2(Mathf.Clamp01(x), Mathf.Clamp01(y));
	}

	/// <summary>
	/// A press on the content begins or ends a drag. No drag input comes in here, so there is nothing to begin or end.
	/// </summary>
	public void Press(bool pressed) { }
}

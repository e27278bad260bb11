// Stand-in for NGUI's UIWidget: a rectangle with colour, alpha, depth, size and pivot; it keeps its values and draws nothing.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	protected Color mColor = Color.white;
	protected Pivot mPivot = Pivot.Center;
	protected int mWidth = 100;
	protected int mHeight = 100;
	protected int mDepth = 0;

	/// <summary>
	/// Nothing is drawn here, so a widget never gets a draw call.
	/// </summary>
	public UIDrawCall drawCall { get { return null; } }

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	internal Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }

	public virtual int width
	{
		get { return mWidth; }
		set { mWidth = Mathf.Max(value, 0); }
	}

	public virtual int height
	{
		get { return mHeight; }
		set { mHeight = Mathf.Max(value, 0); }
	}

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}

	/// <summary>
	/// Sizes the widget and moves it so that its lower left corner is at (x, y) in the parent's space.
	/// </summary>
	public override void SetRect(float x, float y, float width, float height)
	{
		this.width = Mathf.FloorToInt(width + 0.5f);
		this.height = Mathf.FloorToInt(height + 0.5f);
		var po = pivotOffset;
		var pos = cachedTransform.localPosition;
		pos.x = x + po.x * this.width;
		pos.y = y + po.y * this.height;
		cachedTransform.localPosition = pos;
	}

	/// <summary>
	/// Corners in the widget's own space: bottom left, top left, top right, bottom right.
	/// </summary>
	internal Vector3[] localCorners
	{
		get
		{
			var po = pivotOffset;
			float x0 = -po.x * mWidth;
			float y0 = -po.y * mHeight;
			float x1 = x0 + mWidth;
			float y1 = y0 + mHeight;
			return new Vector3[]
			{
				new Vector3(x0, y0),
				new Vector3(x0, y1),
				new Vector3(x1, y1),
				new Vector3(x1, y0),
			};
		}
	}

	public Vector3[] worldCorners
	{
		get
		{
			var corners = localCorners;
			for (int i = 0; i < 4; ++i) corners[i] = cachedTransform.TransformPoint(corners[i]);
			return corners;
		}
	}

	/// <summary>
	/// Anchors all four edges to the target with the given pixel offsets and applies them.
	/// </summary>
	public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
	{
		var t = go != null ? go.transform : null;
		leftAnchor.Set(t, 0f, left);
		rightAnchor.Set(t, 1f, right);
		bottomAnchor.Set(t, 0f, bottom);
		topAnchor.Set(t, 1f, top);
		ResetAnchors();
		UpdateAnchors();
	}

	protected override void OnAnchor()
	{
		var parent = cachedTransform.parent;
		var po = pivotOffset;
		var pos = cachedTransform.localPosition;

		float left, right;
		if (AnchorEdges(leftAnchor, rightAnchor, parent, true, out left, out right))
		{
			if (leftAnchor.target != null && rightAnchor.target != null)
			{
				width = Mathf.FloorToInt(right - left + 0.5f);
				pos.x = left + po.x * width;
			}
			else if (leftAnchor.target != null) pos.x = left + po.x * mWidth;
			else pos.x = right - (1f - po.x) * mWidth;
		}

		float bottom, top;
		if (AnchorEdges(bottomAnchor, topAnchor, parent, false, out bottom, out top))
		{
			if (bottomAnchor.target != null && topAnchor.target != null)
			{
				height = Mathf.FloorToInt(top - bottom + 0.5f);
				pos.y = bottom + po.y * height;
			}
			else if (bottomAnchor.target != null) pos.y = bottom + po.y * mHeight;
			else pos.y = top - (1f - po.y) * mHeight;
		}
		cachedTransform.localPosition = pos;
	}

	/// <summary>
	/// The two anchored edges of one axis in the parent's space; false when neither edge is anchored.
	/// </summary>
	static bool AnchorEdges(AnchorPoint low, AnchorPoint high, Transform parent, bool horizontal, out float lowEdge, out float highEdge)
	{
		lowEdge = highEdge = 0f;
		if (low.target == null && high.target == null) return false;
		if (low.target != null) lowEdge = AnchorEdge(low, parent, horizontal);
		if (high.target != null) highEdge = AnchorEdge(high, parent, horizontal);
		return true;
	}

	static float AnchorEdge(AnchorPoint anchor, Transform parent, bool horizontal)
	{
		var widget = anchor.target.GetComponent<UIWidget>();
		Vector3[] corners = widget != null ? widget.worldCorners : new Vector3[] { anchor.target.position };
		float min = float.MaxValue, max = float.MinValue;
		foreach (var corner in corners)
		{
			var p = parent != null ? parent.InverseTransformPoint(corner) : corner;
			float v = horizontal ? p.x : p.y;
			min = Mathf.Min(min, v);
			max = Mathf.Max(max, v);
		}
		return Mathf.Lerp(min, max, anchor.relative) + anchor.absolute;
	}
}

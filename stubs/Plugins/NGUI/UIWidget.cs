// Stand-in for NGUI's UIWidget: a rectangle centred on its object, with colour, alpha, depth and size; it keeps its values and draws nothing.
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

	[SerializeField] Color mColor = Color.white;
	[SerializeField] int mWidth = 100;
	[SerializeField] int mHeight = 100;
	[SerializeField] int mDepth = 0;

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

	public int width
	{
		get { return mWidth; }
		set { mWidth = Mathf.Max(value, 0); }
	}

	public int height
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
		var pos = cachedTransform.localPosition;
		pos.x = x + this.width * 0.5f;
		pos.y = y + this.height * 0.5f;
		cachedTransform.localPosition = pos;
	}

	/// <summary>
	/// Corners in world space: bottom left, top left, top right, bottom right.
	/// </summary>
	public Vector3[] worldCorners
	{
		get
		{
			float x1 = mWidth * 0.5f;
			float y1 = mHeight * 0.5f;
			return new Vector3[]
			{
				cachedTransform.TransformPoint(new Vector3(-x1, -y1)),
				cachedTransform.TransformPoint(new Vector3(-x1, y1)),
				cachedTransform.TransformPoint(new Vector3(x1, y1)),
				cachedTransform.TransformPoint(new Vector3(x1, -y1)),
			};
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

	/// <summary>
	/// Places each anchored edge; an axis with both edges anchored also takes their distance as its size.
	/// </summary>
	protected override void OnAnchor()
	{
		var parent = cachedTransform.parent;
		var pos = cachedTransform.localPosition;

		float left, right;
		if (AnchorEdges(leftAnchor, rightAnchor, parent, true, out left, out right))
		{
			if (leftAnchor.target != null && rightAnchor.target != null)
			{
				width = Mathf.FloorToInt(right - left + 0.5f);
				pos.x = (left + right) * 0.5f;
			}
			else if (leftAnchor.target != null) pos.x = left + mWidth * 0.5f;
			else pos.x = right - mWidth * 0.5f;
		}

		float bottom, top;
		if (AnchorEdges(bottomAnchor, topAnchor, parent, false, out bottom, out top))
		{
			if (bottomAnchor.target != null && topAnchor.target != null)
			{
				height = Mathf.FloorToInt(top - bottom + 0.5f);
				pos.y = (bottom + top) * 0.5f;
			}
			else if (bottomAnchor.target != null) pos.y = bottom + mHeight * 0.5f;
			else pos.y = top - mHeight * 0.5f;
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

	/// <summary>
	/// The edge at the anchor's fraction of its target's extent (the target's widget, else its position), plus the offset.
	/// </summary>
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

// Stand-in for NGUI's NGUIMath: widget bounds, pivot offsets and spring easing.
using UnityEngine;

public static class NGUIMath
{
	/// <summary>
	/// The bounds of the enabled widgets on active objects under the transform (the transform's own included), in its local space.
	/// </summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform trans)
	{
		return CalculateRelativeWidgetBounds(trans, false);
	}

	/// <summary>
	/// As above; with considerInactive, disabled widgets and those on inactive objects count too.
	/// </summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform trans, bool considerInactive)
	{
		if (trans == null) return new Bounds(Vector3.zero, Vector3.zero);

		bool found = false;
		var bounds = new Bounds(Vector3.zero, Vector3.zero);
		foreach (var widget in trans.GetComponentsInChildren<UIWidget>(considerInactive))
		{
			if (!considerInactive && !widget.enabled) continue;
			foreach (var corner in widget.worldCorners)
			{
				var p = trans.InverseTransformPoint(corner);
				if (!found)
				{
					bounds = new Bounds(p, Vector3.zero);
					found = true;
				}
				else bounds.Encapsulate(p);
			}
		}
		return bounds;
	}

	/// <summary>
	/// Where the pivot lies in its rectangle: x from 0 (left) to 1 (right), y from 0 (bottom) to 1 (top).
	/// </summary>
	public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
	{
		var v = Vector2.zero;
		if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) v.x = 0.5f;
		else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;

		if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) v.y = 0.5f;
		else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
		return v;
	}

	/// <summary>
	/// Moves from towards to as a spring of the given strength does in deltaTime seconds.
	/// </summary>
	public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		return Vector3.Lerp(from, to, 1f - Mathf.Exp(-strength * deltaTime));
	}
}

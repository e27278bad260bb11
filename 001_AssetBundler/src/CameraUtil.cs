/*
 * Computes an orthographic camera's half-extents and clamps a camera position so its view stays
 * inside given bounds.
 */
using UnityEngine;

public class CameraUtil
{
	public static Vector2 ViewSize(Camera camera)
	{
		var halfHeight = camera.orthographicSize;
		
		// Half width is half height times the screen aspect; e.g. size 5 at 1920×1080 gives (8.89,
		// 5).
		return new Vector2(halfHeight * Screen.width / Screen.height, halfHeight);
	}
	
	public static Vector3 AdjustInBounds(Vector3 idealPos, Vector2 viewSize, Bounds bounds)
	{
		var min = bounds.min;
		var max = bounds.max;
		// Enlarging the extents by 0.1% keeps the view edges slightly inside the bounds.
		viewSize *= 1.001f;
		idealPos.x = Mathf.Clamp(idealPos.x, min.x + viewSize.x, max.x - viewSize.x);
		idealPos.y = Mathf.Clamp(idealPos.y, min.y + viewSize.y, max.y - viewSize.y);
		idealPos.z = Mathf.Clamp(idealPos.z, min.z, max.z);

		return idealPos;
	}
}

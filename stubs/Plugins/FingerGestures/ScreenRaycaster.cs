// Stands in for FingerGestures' ScreenRaycaster: finds the object under a screen point through the scene's cameras and physics.
using System.Linq;
using UnityEngine;

public struct ScreenRaycastData
{
	public bool Is2D;
	public RaycastHit Hit3D;
	public RaycastHit2D Hit2D;

	public GameObject GameObject
	{
		get
		{
			if (Is2D)
			{
				return Hit2D.collider != null ? Hit2D.collider.gameObject : null;
			}
			return Hit3D.collider != null ? Hit3D.collider.gameObject : null;
		}
	}
}

public class ScreenRaycaster : MonoBehaviour
{
	// None given: the main camera.
	public Camera[] Cameras;
	public LayerMask IgnoreLayerMask;
	public float RayThickness = 0f;
	public bool UsePhysics2D = true;

	public bool Raycast(Vector2 screenPos, out ScreenRaycastData hitData)
	{
		var cameras = Cameras != null && Cameras.Length > 0 ? Cameras : new[] { Camera.main };
		foreach (var cam in cameras)
		{
			if (cam != null && cam.enabled && Raycast(cam, screenPos, out hitData))
			{
				return true;
			}
		}
		hitData = default(ScreenRaycastData);
		return false;
	}

	protected virtual bool Raycast(Camera cam, Vector2 screenPos, out ScreenRaycastData hitData)
	{
		hitData = default(ScreenRaycastData);
		var ray = cam.ScreenPointToRay(screenPos);
		int mask = ~(int)IgnoreLayerMask;
		if (UsePhysics2D)
		{
			foreach (var hit2D in Physics2D.RaycastAll(ray.origin, Vector2.zero, Mathf.Infinity, mask))
			{
				if (hit2D.collider != null)
				{
					hitData.Hit2D = hit2D;
					hitData.Is2D = true;
					return true;
				}
			}
		}
		var hits = RayThickness > 0f
			? Physics.SphereCastAll(ray, 0.5f * RayThickness, Mathf.Infinity, mask)
			: Physics.RaycastAll(ray, Mathf.Infinity, mask);
		var nearest = hits.Where(h => h.collider != null).OrderBy(h => h.distance).ToList();
		if (nearest.Count > 0)
		{
			hitData.Hit3D = nearest[0];
			return true;
		}
		return false;
	}
}

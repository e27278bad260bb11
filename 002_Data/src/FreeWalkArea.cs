using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The area of a facility where avatars and animals stroll. It starts at LocalAreaBase in the
/// facility's space and spans LocalAreaSize.x along the tile axis U and LocalAreaSize.y along V,
/// in grid units.
/// </summary>
public class FreeWalkArea : MonoBehaviour
{
	/// <summary>
	/// Random points tried per pick; the one farthest from the others wins.
	/// </summary>
	const int candidateCount = 5;

	[SerializeField]
	private Vector3 localAreaBase;

	[SerializeField]
	private Vector3 localAreaSize;

	public Vector3 LocalAreaBase { get { return localAreaBase; } }
	public Vector3 LocalAreaSize { get { return localAreaSize; } }

	public Vector2 GetRandomTargetPos(List<GameObject> others, Transform parent)
	{
		return GetRandomTargetPos(others.ConvertAll(o => (Vector2)o.transform.position), parent);
	}

	/// <summary>
	/// A random point of the area, local to parent, kept away from the others (world positions)
	/// where it can be.
	/// </summary>
	public Vector2 GetRandomTargetPos(List<Vector2> others, Transform parent)
	{
		var localOthers = others.ConvertAll(p => (Vector2)parent.InverseTransformPoint(p));

		Vector2 best = Vector2.zero;
		float bestDistance = -1f;
		for (int i = 0; i < candidateCount; i++)
		{
			Vector2 candidate = RandomPoint();
			float nearest = float.MaxValue;
			foreach (var other in localOthers)
			{
				nearest = Mathf.Min(nearest, (candidate - other).sqrMagnitude);
			}
			if (nearest > bestDistance)
			{
				best = candidate;
				bestDistance = nearest;
			}
		}
		return best;
	}

	Vector2 RandomPoint()
	{
		var tiles = FarmRoot.Territory.Tiles;
		return localAreaBase
			+ Random.Range(0f, localAreaSize.x) * tiles.AxisU
			+ Random.Range(0f, localAreaSize.y) * tiles.AxisV;
	}
}

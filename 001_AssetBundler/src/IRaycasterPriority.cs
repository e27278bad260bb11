using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A behaviour that ranks its object among the objects one screen ray hit; the highest wins.
/// </summary>
public interface IRaycasterPriority
{
	int RaycastPriority(List<GameObject> hitObjs);
}

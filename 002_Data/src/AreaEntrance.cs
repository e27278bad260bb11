using System.Collections.Generic;
using UnityEngine;
using ZaldeTia;

/// <summary>
/// Where avatars enter a facility: the entrance tiles, local to the facility's grid point, and the
/// paths they walk in by, one per tile in the same order.
/// </summary>
public class AreaEntrance : MonoBehaviour
{
	[SerializeField]
	private GridUV[] localTiles = new GridUV[0];

	[SerializeField]
	private List<Path2D> localPathes = new List<Path2D>();

	public GridUV[] LocalTiles {
		get { return localTiles; }
		set { localTiles = value; }
	}

	public List<Path2D> LocalPathes {
		get { return localPathes; }
	}
}

/*
 * Holds a serialized array of vertex properties that can be replaced as a whole and read by index.
 * An index outside the array throws from the array access itself.
 */
using UnityEngine;

public class PathWithDirection : GuideTerrainBase
{
	[SerializeField]
	private VertexProperty[] vertexes;

	public VertexProperty[] Vertexes {
		set { this.vertexes = value; }
	}

	public int Count {
		get { return vertexes.Length; }
	}

	public VertexProperty GetProperty(int index)
	{
		return vertexes[index];
	}
}

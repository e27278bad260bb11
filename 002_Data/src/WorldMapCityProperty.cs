using UnityEngine;

// <summary>
// ワールドマップの都市に関するプロパティ.
// </summary>
[ExecuteInEditMode]
public class WorldMapCityProperty : MonoBehaviour
{
	//都市ID
	public int mstCityId;
}

using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(BezierCurve))]
// <summary>
// ワールドマップの海域に関するプロパティ.
// </summary>
public class WorldMapCurveProperty : MonoBehaviour
{
	public int mstOceanRouteCurveId;//海域ID

	// for Editor.
	public BezierCurve bezierCurve;
}

/*
 * Draws an ocean route as child dots placed every 30 units along the BezierCurve on this object.
 * Only the first ShowRoute call draws.
 */
using UnityEngine;
using Model;

[RequireComponent(typeof(BezierCurve))]
public class WorldMapRoutePath : WorldMapObject
{
    BezierCurve bezierCurve;
    bool initialized;

    BezierCurve Curve {
        get {
            // Fetched on first use and then cached.
            if (bezierCurve == null) {
                this.bezierCurve = GetComponent<BezierCurve>();
            }
            return bezierCurve;
        }
    }

    public MstOceanRoute MstOceanRoute { get; private set; }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Initialize(MstOceanRoute mstOceanRoute)
    {
        this.MstOceanRoute = mstOceanRoute;
    }

    /// <summary>
    /// 航路を書く
    /// </summary>
    public void ShowRoute(Prefab dot)
    {
        if (initialized) {
            return;
        }

        var totalLength = Curve.length;
        var dotSpacing = 30f;
        // For example, a length of 100 gives dots at 0, 30, 60 and 90. The curve's end point never
        // gets a dot, and a zero length draws none.
        for (float pos = 0; pos < totalLength; pos += dotSpacing) {
            var linePos = Curve.GetPointAt(pos / totalLength);
            GameObject point = dot.InstantiateTo(transform);
            point.transform.localPosition = linePos;
        }

        initialized = true;
    }
}

/*
 * Maps a voyage progress from 0 to 1 onto a Bezier route, reading it backwards when the route is
 * marked Reverse. For example, progress 0.3 reads curve point 0.7.
 */
using Model;
using UnityEngine;

public class OceanRouteCurve
{
    MstOceanRoute mstOceanRoute;
    BezierCurve curve;

    public OceanRouteCurve(MstOceanRoute mstOceanRoute, BezierCurve curve)
    {
        this.mstOceanRoute = mstOceanRoute;
        this.curve = curve;
    }

    public float Length {
        get { return curve.length; }
    }

    public Vector2 Evalute(float progress)
    {
        if (!mstOceanRoute.Reverse) {
            return curve.GetPointAt(progress);
        }
        else {
            return curve.GetPointAt(1 - progress);
        }
    }

    public Vector2 Gradient(float progress)
    {
        // Takes a finite difference over 0.01 of progress. At progress 1 the clamp makes both
        // points equal, and normalizing gives a zero vector.
        var delta = Evalute(Mathf.Clamp01(progress+0.01f)) - Evalute(progress);
        delta.Normalize();
        return delta;
    }
}

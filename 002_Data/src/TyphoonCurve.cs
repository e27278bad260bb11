/*
 * Runs a typhoon in a straight line between the route's first two points. Its radius grows from
 * MinRadius to MaxRadius by halfway and shrinks back by the end.
 */
using Model;
using UnityEngine;
using UniPromise;

public class TyphoonCurve
{
    private static readonly float MaxRadiusProgress = 0.5f;

    private MstTyphoonRoute mstTyphoonRoute;

    public TyphoonCurve(MstTyphoonRoute mstTyphoon)
    {
        this.mstTyphoonRoute = mstTyphoon;
    }

    public Vector2 Evalute(float progress)
    {
        var start = new Vector2(mstTyphoonRoute.Points[0].x, mstTyphoonRoute.Points[0].y);
        var end = new Vector2(mstTyphoonRoute.Points[1].x, mstTyphoonRoute.Points[1].y);
        return Vector2.Lerp(start, end, progress);
    }

    public int Radius(float progress)
    {
        if (progress < MaxRadiusProgress) {
            return (int)Mathf.Lerp(mstTyphoonRoute.MinRadius, mstTyphoonRoute.MaxRadius, progress / MaxRadiusProgress);
        }
        else {
            // For example, with MinRadius 100 and MaxRadius 300, progress 0.25 gives 200, 0.5
            // gives 300 and 0.75 gives 200. The int cast truncates.
            return (int)Mathf.Lerp(mstTyphoonRoute.MaxRadius, mstTyphoonRoute.MinRadius, (progress - MaxRadiusProgress) / MaxRadiusProgress);
        }
    }
}

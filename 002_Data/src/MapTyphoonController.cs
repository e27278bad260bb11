/*
 * Keeps a map typhoon view in step with its AgTyphoon data. The constructor gives the view a curve
 * built from the typhoon's route, then a stream bounded by EndAt pushes CurrentProgress into the
 * view on each value. When that stream completes, the view plays Disappear, and the owner is told
 * through onDisappeared.
 */
using System;
using UnityEngine;
using UniRx;

public class MapTyphoonController
{
    AgTyphoon typhoon;
    MapTyphoon mapTyphoon;
    Action<MapTyphoonController> onDisappeared;

    public MapTyphoonController(
        MapTyphoon mapTyphoon, AgTyphoon typhoon,
        bool startAnimation,
        Action<MapTyphoonController> onDisappeared )
    {
        this.mapTyphoon = mapTyphoon;
        this.typhoon = typhoon;
        this.onDisappeared = onDisappeared;

        var route = new TyphoonCurve(typhoon.MstTyphoonRoute);
        mapTyphoon.Initialize( route );

        // AddTo ties the subscription to the view's GameObject, so destroying the view stops the
        // updates before EndAt.
        AlrezoObservable.EverySecondUntil( typhoon.EndAt )
            .Subscribe( _ => Apply(), () => OnEnd() )
            .AddTo( mapTyphoon );

        if (startAnimation) {
            mapTyphoon.Appear();
        }
    }

    public AgTyphoon AgTyphoon {
        get { return this.typhoon; }
    }

    void Apply()
    {

        float rate = typhoon.CurrentProgress;

        mapTyphoon.Apply( rate );
    }

    void OnEnd()
    {
        // The owner callback runs only after the disappear promise resolves.
        mapTyphoon.Disappear()
            .Done( _ => onDisappeared( this ) )
            .AddTo( this.mapTyphoon );
    }
}

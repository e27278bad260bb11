/*
 * Popup that shows a city's friendship gauge and level steps and animates a gain of friendship
 * points. Initialize places the gauge at the old level plus the fraction of points already earned.
 * AddPoint launches a homing point icon, moves the gauge to the new position and, when the level
 * went up, plays the level-step tween after the gauge finishes. Closing stays blocked until all of
 * these finish, or five seconds pass, after which the panel closes itself and destroys the icon;
 * disappearing then signals OnAddPointFinishObservable.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class TradeCityFriendshipPanel : WindowUI
{
    [SerializeField] private UILabel cityName;
    [SerializeField] private SliderAnimation pointSlider;
    [SerializeField] private TradeCityFriendshipStepSlider levelSlider;

    /// <summary>
    /// Level at Initialize time; AddPoint compares it with the model's current level to decide
    /// whether a level-up tween is needed.
    /// </summary>
    private int beforeLevel;
    private bool closable;
    private HomingIcon icon;

    private readonly Subject<Unit> onAddPointFinish = new Subject<Unit>();

    public void Initialize(TradeShipCityModel city)
    {
        Initialize(city.MstCity.Name, city.FriendshipLevel, TradeDecorator.FriendshipPointCurrent(city), TradeDecorator.FriendshipPointMax(city), city.CityLevelMax);
    }

    public void Initialize(string cityName, int beforeLevel, int beforePoint, int beforeRangeMax, int levelMax)
    {
        this.cityName.text = cityName;
        this.beforeLevel = beforeLevel;
        levelSlider.Initialize(beforeLevel);

        pointSlider.MaxValue = levelMax;

        // Example: level 3 with 40 of 100 points gives w = 0.4 and a gauge value of 3.4; dropping
        // the floor keeps only the fraction, so 150 of 100 would give 0.5.
        var w = (float)beforePoint / beforeRangeMax;
        w -= Mathf.Floor(w);
        var v = beforeLevel + w;
        pointSlider.SetValue(v);
    }

    public void AddPoint(Vector3 iconStartPosition, TradeShipCityModel city, int addPoint)
    {
        icon = SingletonBehaviour<IconLauncher>.Instance.CreateHomingTradeFriendShipPointIcon(iconStartPosition, transform, addPoint);

        var p = TradeDecorator.FriendshipSliderPoint(city);
        var isExistNextLevel = beforeLevel < city.FriendshipLevel;

        pointSlider.MoveToTarget(p);

        var observables = new List<IObservable<Unit>>
        {
            pointSlider.GaugeUpdateFinishObservable,
            icon.OnDestroyAsObservable(),
        };

        // The level tween's finish is added to the wait list so the panel also waits for that
        // tween before closing.
        if (isExistNextLevel)
        {
            observables.Add(levelSlider.OnTweenFinishObservable());
            pointSlider.GaugeUpdateFinishObservable.Subscribe(a =>
                {
                    levelSlider.InitializeWithTween(city.FriendshipLevel);
                });
        }

        // Zip waits until each source has emitted, then 200 ms pass before closing; if that takes
        // over five seconds the timeout error path closes the panel the same way.
        ObservableExtensions.Subscribe(Observable.Timeout(Observable.Delay(Observable.Zip(observables), TimeSpan.FromMilliseconds(200)), TimeSpan.FromSeconds(5))
            , a =>
        {
            closable = true;
            Close(false);
        }, err =>
        {
            closable = true;
            Close(false);
        }).AddTo(this);
    }

    public IObservable<Unit> OnAddPointFinishObservable()
    {
        return onAddPointFinish.AsUnitObservable();
    }

    protected override void OnDisappear()
    {
        base.OnDisappear();
        onAddPointFinish.OnNext(Unit.Default);
    }

    /// <summary>
    /// Ignored until AddPoint's wait has ended, so earlier close requests leave the panel open.
    /// </summary>
    public override void Close(bool animation)
    {
        if (!closable)
        {
            return;
        }

        base.Close(animation);
        if (icon != null)
        {
            Destroy(icon.gameObject);
        }
    }
}

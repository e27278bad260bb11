/*
 * Friendship summary inside the city detail view: a value gauge, a point-rate label and a level
 * step slider. Initialize draws a fixed state from one city model. InitializeAnimation starts from
 * the old model and moves the gauge to the new one, refreshing the label on each gauge update and
 * advancing the step slider on each level-up event. When the gauge finishes, the labels show the
 * new model's final state.
 */
using System;
using UniRx;
using UnityEngine;

public class TradeCityFriendshipView : MonoBehaviour
{
    [SerializeField] private UILabel pointRateLabel;
    [SerializeField] private UILabel pointRateMaxLabel;
    [SerializeField] private TradeCityFriendshipStepSlider stepSlider;
    [SerializeField] private SliderAnimation valueSlider;

    public bool IsActive
    {
        get
        {
            return valueSlider.gameObject.activeInHierarchy;
        }
    }

    public IObservable<Unit> AnimationEndObservable
    {
        get
        {
            return valueSlider.GaugeUpdateFinishObservable;
        }
    }

    public IObservable<Unit> LevelupObservable
    {
        get
        {
            return valueSlider.GaugeRefreshObservable;
        }
    }

    public void Initialize(TradeShipCityModel city)
    {
        valueSlider.MaxValue = city.CityLevelMax;
        valueSlider.SetValue(TradeDecorator.FriendshipSliderPoint(city));

        // At the top level the rate label is hidden and the maximum label is shown instead.
        if (!city.IsExistNextLevel)
        {
            pointRateLabel.enabled = false;
            pointRateMaxLabel.enabled = true;
        }

        pointRateLabel.text = TradeDecorator.FriendshipPointRateText(city);

        stepSlider.Initialize(city.FriendshipLevel);
    }

    public void InitializeForUnavailable()
    {
        pointRateLabel.text = "0";
        stepSlider.Initialize(0);
        valueSlider.SetValue(0);
    }

    public void InitializeAnimation(TradeShipCityModel oldCity, TradeShipCityModel nowCity)
    {
        // Only whether the level changed is used: it decides which model and level the label
        // calculations are based on during the animation.
        var level = nowCity.FriendshipLevel - oldCity.FriendshipLevel;

        Initialize(oldCity);
        valueSlider.MoveToTarget(TradeDecorator.FriendshipSliderPoint(nowCity));

        if (level != 0)
        {
            int count = 0;
            // Each refresh event counts as one level reached; with an old level of 2 the first
            // event tweens step 3 in and sets the label to 0 points for level 3.
            LevelupObservable
                .Subscribe(_ =>
                {
                    count++;
                    this.stepSlider.InitializeWithTween(oldCity.FriendshipLevel + count);
                    this.pointRateLabel.text = TradeDecorator.FriendshipPointRateText(oldCity, oldCity.FriendshipLevel + count, 0);
                }).AddTo(this);

            valueSlider.GaugeUpdateObservable
                .Subscribe(v =>
                {
                    // The gauge value is turned into points for the level reached so far, which
                    // count tracks.
                    var current = TradeDecorator.FriendshipCurrentPoint(oldCity, oldCity.FriendshipLevel + count, v);
                    this.pointRateLabel.text = TradeDecorator.FriendshipPointRateText(oldCity, oldCity.FriendshipLevel + count, current);
                }).AddTo(this);
        }
        else
        {
            valueSlider.GaugeUpdateObservable
                .Subscribe(v =>
                {
                    var current = TradeDecorator.FriendshipCurrentPoint(nowCity, nowCity.FriendshipLevel, v);
                    this.pointRateLabel.text = TradeDecorator.FriendshipPointRateText(nowCity, nowCity.FriendshipLevel, current);
                }).AddTo(this);
        }

        // At the end the label shows the new model's text, and it switches to the maximum label if
        // no next level exists.
        valueSlider.GaugeUpdateFinishObservable
            .Subscribe(_ =>
            {
                if (!nowCity.IsExistNextLevel)
                {
                    pointRateLabel.enabled = false;
                    pointRateMaxLabel.enabled = true;
                }

                this.pointRateLabel.text = TradeDecorator.FriendshipPointRateText(nowCity);
            }).AddTo(this);
    }
}

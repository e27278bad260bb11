/*
 * Animates a UISlider that shows only the fractional part of a running total, so a total of 2.3
 * displays as 0.3 and each whole number crossed counts as a refill. MoveToTarget clamps the target
 * and records it as Current at once. A coroutine then moves toward it at sliderSpeed units per
 * second, publishing the fill each frame, a refresh on each whole-number crossing and a finish
 * event at the end. SetValue and OnDisable jump straight to Current.
 */
using System;
using UniRx;
using UnityEngine;

/// <summary>
/// スライダーのカウント部分アニメーションコンポーネント
/// </summary>
[RequireComponent(typeof(UISlider))]
public class SliderAnimation : MonoBehaviour
{
    private UISlider cachedSlider;
    private Coroutine coroutine;

    [SerializeField]
    private int maxValue = 1;
    [SerializeField]
    private float sliderSpeed = 1;

    private UISlider Slider
    {
        get { return cachedSlider ?? (cachedSlider = GetComponent<UISlider>()); }
    }

    public float Current { get; private set; }

    Subject<float> gaugeUpdate = new Subject<float>();
    public IObservable<float> GaugeUpdateObservable { get { return gaugeUpdate.AsObservable(); } }

    Subject<Unit> gaugeRefresh = new Subject<Unit>();
    public IObservable<Unit> GaugeRefreshObservable { get { return gaugeRefresh.AsObservable(); } }

    Subject<Unit> gaugeUpdateFinish = new Subject<Unit>();
    public IObservable<Unit> GaugeUpdateFinishObservable { get { return gaugeUpdateFinish.AsUnitObservable(); } }

    /// <summary>
    /// 内部的な値をセットする
    /// </summary>
    public void SetValue(float value)
    {
        Current = Mathf.Max(value, 0);
        // Without this, a total of exactly maxValue, e.g. 3, would show as 0 because its
        // fractional part is 0.
        Slider.value = maxValue > 0 && Current >= maxValue ? 1.0f : FractionPart(Current);
        StopAnimation();
    }

    float FractionPart(float val)
    {
        return val - Mathf.Floor(val);
    }

    public int MaxValue
    {
        set
        {
            maxValue = value;
        }
    }

    /// <summary>
    /// カウントアニメーションを開始する
    /// </summary>
    /// <param name="target"></param>
    public void MoveToTarget(float target)
    {
        StopAnimation();

        float start = Mathf.Max(Current, 0);
        target = Mathf.Max(target, 0);

        if (maxValue > 0)
        {
            target = Mathf.Min(target, maxValue);
        }
        // Current holds the final value before the animation runs, so readers and a later SetValue
        // see the target right away.
        Current = target;

        if (gameObject.activeInHierarchy)
        {
            coroutine = StartCoroutine(AnimationLoop(start, target));
        }
        else
        {
            // A coroutine cannot start on an inactive object, so the slider is set directly.
            SetValue(Current);
        }
    }

    private System.Collections.IEnumerator AnimationLoop(float start, float target)
    {
        Slider.value = FractionPart(start);

        var val = start;
        while (Mathf.Abs(val - target) >= Mathf.Epsilon)
        {
            yield return null;
            var before = Mathf.FloorToInt(val);
            val = Mathf.MoveTowards(val, target, sliderSpeed * Time.deltaTime);
            var after = Mathf.FloorToInt(val);
            Slider.value = FractionPart(val);

            // For example, moving from 0.8 to 1.2 gives floors 0 and 1, firing one refresh when
            // the bar wraps from full to empty.
            if (before != after)
            {
                gaugeRefresh.OnNext(Unit.Default);
            }

            gaugeUpdate.OnNext(Slider.value);
        }

        Slider.value = maxValue > 0 && val >= maxValue ? 1.0f : FractionPart(val);
        gaugeUpdateFinish.OnNext(Unit.Default);
    }

    public void StopAnimation()
    {
        if (coroutine == null)
        {
            return;
        }

        StopCoroutine(coroutine);
        coroutine = null;
    }

    void OnDisable()
    {
        // Disabling stops the component's coroutines, so the slider is snapped to Current and the
        // stale handle is cleared.
        SetValue(Current);
        coroutine = null;
    }
}

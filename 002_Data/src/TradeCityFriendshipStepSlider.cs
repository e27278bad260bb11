/*
 * Shows a row of step objects in which the first step entries are active, with the step value
 * clamped to 0 through steps.Count. ExecuteInEditMode and OnValidate apply the inspector value
 * while editing. InitializeWithTween shows the previous level, then activates the new step and
 * plays its scale tween; OnTweenScaleFinish emits to subscribers of OnTweenFinishObservable.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

[ExecuteInEditMode]
public class TradeCityFriendshipStepSlider : MonoBehaviour
{
    [SerializeField] private List<GameObject> steps;
    [SerializeField] private int _step;
    private int step
    {
        get
        {
            return _step;
        }

        set
        {
            _step = Regurate(value, steps);
        }
    }

    public void Initialize(int step)
    {
        this.step = step;
        ApplyView();
    }

    public void InitializeWithTween(int step)
    {
        // Example: step 3 shows steps 1 and 2, then activates steps[2] and scales it in; step must
        // be between 1 and steps.Count for that index to be valid.
        this.step = step - 1;
        ApplyView();
        var target = steps[step - 1];
        target.SetActive(true);

        var tween = target.GetComponent<TweenScale>();
        tween.enabled = true;
        tween.PlayForward();
    }

    public IObservable<Unit> OnTweenFinishObservable()
    {
        return onFinish.AsUnitObservable();
    }

    private readonly Subject<Unit> onFinish = new Subject<Unit>();

    public void OnTweenScaleFinish()
    {
        onFinish.OnNext(Unit.Default);
    }

    private void OnValidate()
    {
        step = _step;
        ApplyView();
    }

    private void ApplyView()
    {
        steps.ForEach(go =>
        {
            // The index is 1-based, so step 0 hides every object and a step equal to the count
            // shows them all.
            var index = steps.IndexOf(go) + 1;

            var on = index <= step;
            go.SetActive(on);
        });
    }

    private static int Regurate(int step, List<GameObject> steps)
    {
        return Mathf.Clamp(step, 0, steps.Count);
    }
}

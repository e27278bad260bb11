/*
 * Clamped integer stepper with minus and plus buttons, whose value lives in a ReactiveProperty
 * that other code can observe through NumReactive. Initialize must run first, because it creates
 * that property and stores the change callback; Reset and SetAmount can then replace the bounds
 * and the value. Each press adds or subtracts a step sized by how long the button has been held
 * and clamps the result. It fires the callback only if the value actually moved, then redraws the
 * label colour and the button states.
 */
using System;
using Model;
using UniRx;
using UnityEngine;

public class SetAmountView : MonoBehaviour
{
    [SerializeField]
    private int tapPlusCount = 1;

    [SerializeField]
    private int longPressPlusCount = 10;

    [SerializeField]
    private float longPressSinceTime = 2f;

    [SerializeField]
    private int maxPressPlusCount = 100;

    [SerializeField]
    private float maxPressSinceTime = 7f;

    [SerializeField]
    private UILabel numLabel;

    [SerializeField]
    private UIButton minusButton;

    [SerializeField]
    private UILongPress minusLongPress;

    [SerializeField]
    private UIButton plusButton;

    [SerializeField]
    private UILongPress plusLongPress;

    private Action onSetNum;

    private ReactiveProperty<int> numCount;

    public int NumCount
    {
        get
        {
            // Before Initialize there is no property, so the getter reports 0 instead of
            // dereferencing null.
            return numCount == null ? 0 : numCount.Value;
        }
        private set
        {
            // Every write is clamped, so a step of 100 from 95 with maxCount 120 lands on 120. The
            // setter does not refresh the view itself.
            numCount.Value = Mathf.Clamp(value, minCount, maxCount);
        }
    }

    private int maxCount;
    public int MaxCount
    {
        get
        {
            return maxCount;
        }
    }

    private int minCount;
    public int MinCount
    {
        get
        {
            return minCount;
        }
    }

    private int thresholdCount;
    public int ThresholdCount
    {
        get
        {
            return thresholdCount;
        }
    }

    public IReadOnlyReactiveProperty<int> NumReactive
    {
        get
        {
            return numCount;
        }
    }

    public void Initialize(int minCount, int maxCount, int colorThresholdCount, int defaultCount, Action onTapAmountButton = null)
    {
        numCount = new ReactiveProperty<int>();
        this.onSetNum = onTapAmountButton;

        Reset(minCount, maxCount, colorThresholdCount, defaultCount);
    }

    public void Reset(int minCount, int maxCount, int colorThresholdCount, int defaultCount)
    {
        this.minCount = minCount;
        this.maxCount = maxCount;
        this.thresholdCount = colorThresholdCount;
        // SetAmount clamps defaultCount into the new range and redraws, without firing the change
        // callback.
        SetAmount(defaultCount);
    }

    public void SetAmount(int amount)
    {
        NumCount = amount;
        UpdateView();
    }

    private void UpdateView()
    {
        numLabel.text = numCount.Value.ToString();

        // The label turns red only when the value is strictly above the threshold; a value equal
        // to it stays black.
        if (NumCount > thresholdCount)
        {
            numLabel.color = Color.red;
        }
        else
        {
            numLabel.color = Color.black;
        }
        SetButton();
    }

    /// <summary>
    /// Disabling a button at a bound also stops its long press, so a held button stops repeating
    /// once the limit is reached.
    /// </summary>
    private void SetButton()
    {
        if (NumCount <= minCount)
        {
            minusButton.isEnabled = false;
            minusLongPress.StopPress();
        }
        else
        {
            minusButton.isEnabled = true;
        }

        if (NumCount >= maxCount)
        {
            plusButton.isEnabled = false;
            plusLongPress.StopPress();
        }
        else
        {
            plusButton.isEnabled = true;
        }
    }

    /// <summary>
    /// Optional vetoes called with the current value before a step; returning false cancels the
    /// step and stops that side's long press.
    /// </summary>
    public Predicate<int> onWillMinusNum;

    public Predicate<int> onWillPlusNum;

    public void OnTapPlusAmountButton(float pressedTime)
    {
        int currentAmount = NumCount;

        if (onWillPlusNum != null)
        {
            if (!onWillPlusNum(NumCount))
            {
                plusLongPress.StopPress();
                return;
            }
        }

        NumCount += TimeToAmount(pressedTime);

        // currentAmount was taken before the step, so a press that is fully absorbed by the clamp
        // (already at the bound) does not fire the callback.
        if (currentAmount != numCount.Value && onSetNum != null)
        {
            onSetNum();
        }
        UpdateView();
    }

    public void OnTapMinusAmountButton(float pressedTime)
    {
        int currentAmount = NumCount;

        if (onWillMinusNum != null)
        {
            if (!onWillMinusNum(NumCount))
            {
                minusLongPress.StopPress();
                return;
            }
        }

        NumCount -= TimeToAmount(pressedTime);

        if (currentAmount != numCount.Value && onSetNum != null)
        {
            onSetNum();
        }
        UpdateView();
    }

    /// <summary>
    /// With the defaults, 1.5 s held gives 1, 3 s gives 10 and 8 s gives 100. The comparisons are
    /// strict, so exactly 2 s still gives 1.
    /// </summary>
    private int TimeToAmount(float time)
    {
        if (time > maxPressSinceTime)
        {
            return maxPressPlusCount;
        }
        if (time > longPressSinceTime)
        {
            return longPressPlusCount;
        }
        return tapPlusCount;
    }
}

/*
 * Plain-int stepper with minus and plus buttons, clamped between the bounds given to Initialize.
 * Each press changes the value by a step chosen from how long the button has been held and invokes
 * the optional callback only when the value changed. It then refreshes the label and enables or
 * disables each button at its bound. It has no threshold colouring, reactive property or veto
 * hooks.
 */
using System;
using Model;
using UnityEngine;

public class SetMoneyAmountView : MonoBehaviour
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

    private int numCount;

    public int NumCount
    {
        get
        {
            return numCount;
        }
        private set
        {
            numCount = value;
            // Clamping on every write keeps the value within minCount..maxCount, e.g. 95 + 10 with
            // max 100 gives 100.
            numCount = Mathf.Clamp(numCount, minCount, maxCount);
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

    public void Initialize(int minCount, int maxCount, Action onTapAmountButton = null)
    {
        this.maxCount = maxCount;
        this.minCount = minCount;
        // The start value is written straight to the field, so it is not clamped here; the first
        // press clamps it into range.
        numCount = 0;
        this.onSetNum = onTapAmountButton;

        UpdateView();
    }

    private void UpdateView()
    {
        numLabel.text = numCount.ToString();
        SetButton();
    }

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

    public void OnTapPlusAmountButton(float pressedTime)
    {
        int currentAmount = NumCount;
        NumCount += TimeToAmount(pressedTime);
        // The comparison uses the value from before the step, so pressing at a bound changes
        // nothing and raises no callback.
        if (currentAmount != numCount && onSetNum != null)
        {
            onSetNum();
        }
        UpdateView();
    }

    public void OnTapMinusAmountButton(float pressedTime)
    {
        int currentAmount = NumCount;
        NumCount -= TimeToAmount(pressedTime);
        if (currentAmount != numCount && onSetNum != null)
        {
            onSetNum();
        }
        UpdateView();
    }

    /// <summary>
    /// Same time thresholds as the other stepper: with the defaults, holding for 5 s gives a step
    /// of 10 and holding past 7 s gives 100.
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

/*
 * Edits one raise amount, money or crystal, as an offset from its starting value. The picker
 * counts a delta starting at 0, and each change recomputes the after amount, updates its label and
 * calls onValueChanged. IsEdited compares that after amount with the starting one.
 */
using System;
using UnityEngine;

public class TradeExchangeValueRaiseView : MonoBehaviour
{
    [SerializeField]
    UILabel havingLabel;

    [SerializeField]
    UILabel beforeLabel;

    [SerializeField]
    UILabel afterLabel;

    [SerializeField]
    SetAmountView setAmountView;

    int beforeAmount;
    int afterAmount;

    public int Amount { get { return afterAmount; } }
    public bool IsEdited { get { return beforeAmount != afterAmount; } }

    public void InitializeForMoney(int havingAmount, int defaultAmount, Action onValueChanged)
    {
        beforeAmount = defaultAmount;
        afterAmount = defaultAmount;

        havingLabel.text = havingAmount.ToString();
        beforeLabel.text = beforeAmount.ToString();

        // The delta may go from minus the starting amount up to the amount held minus it, so the
        // total stays between 0 and the amount held. For example, holding 500 with a default of
        // 100 allows a delta from -100 to 400 and a total from 0 to 500.
        setAmountView.Initialize(
            -defaultAmount,
            havingAmount - defaultAmount,
            havingAmount,
            0,
            () =>
            {
                afterAmount = beforeAmount + setAmountView.NumCount;
                afterLabel.text = afterAmount.ToString();
                onValueChanged();
            });

        afterLabel.text = afterAmount.ToString();
    }

    public void InitializeForCrystal(int havingAmount, int defaultAmount, int exchangableAmount, Action onValueChanged)
    {
        beforeAmount = defaultAmount;
        afterAmount = defaultAmount;

        havingLabel.text = havingAmount.ToString();
        beforeLabel.text = beforeAmount.ToString();

        // Crystals are capped by exchangableAmount instead of the amount held, so the total tops
        // out at the default plus that amount.
        setAmountView.Initialize(
            -defaultAmount,
            exchangableAmount,
            havingAmount,
            0,
            () =>
            {
                afterAmount = beforeAmount + setAmountView.NumCount;
                afterLabel.text = afterAmount.ToString();
                onValueChanged();
            });

        afterLabel.text = afterAmount.ToString();
    }

    public void EmitEffectWithAnime()
    {
        // Only the label moves to the new amount; beforeAmount keeps its value, so IsEdited and
        // the delta base stay unchanged.
        beforeLabel.text = afterAmount.ToString();
        EmitEffectWithAnime(beforeLabel.gameObject);
    }

    void EmitEffectWithAnime(GameObject target)
    {
        // The before label's GameObject must carry both an Animator and an Effect; the animation
        // is reset and re-enabled so it replays from the start.
        var anime = target.GetComponent<Animator>();
        var effect = target.GetComponent<Effect>();
        AnimationHelper.ResetAnime(anime);
        anime.enabled = true;
        effect.Show();
    }
}

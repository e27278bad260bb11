/*
 * Extends the list tab with a maximum count and, at home while the house is expanded, shows the
 * extra bonus capacity and a once-a-second countdown to when the bonus ends. Every base call
 * (Initialize, SetCount, SetActive) redraws through the UpdateVisual override. The countdown is a
 * UniRx interval that completes at the end time and then calls the onBonusExpandFinish callback.
 */
using System;
using UniRx;
using UnityEngine;

public class AvatarListAdultTab : AvatarListTab
{
    [SerializeField]
    private Animator animator;

    [SerializeField]
    private Effect effect;

    [SerializeField]
    private GameObject RemainTime;

    [SerializeField]
    private UILabel remainTimeLabel;

    private int? countMax;

    private Action onBonusExpandFinish;

    private IDisposable remainTimeTimer;

    public void Initialize(Action onSelect, Action onBonusExpandFinish)
    {
        this.Initialize(onSelect);
        this.onBonusExpandFinish = onBonusExpandFinish;
    }

    public void SetCount(int count, int max)
    {
        // The max is stored before calling the base SetCount because that call redraws at once and
        // needs both values.
        this.countMax = max;
        this.SetCount(count);
    }

    public override void UpdateVisual()
    {
        base.UpdateVisual();

        // Until both the count and the max are set, the tab shows the not-set text and hides the
        // countdown.
        if (!this.avatarCount.HasValue || !this.countMax.HasValue)
        {
            this.countLabel.text = Localization.Get("AvatarListView.AdultTab.CountNotSet");
            RemainTime.SetActive(false);
            return;
        }

        int avatarCount = this.avatarCount.Value;
        int countMax = this.countMax.Value;

        if (SceneContext.IsHome && Game.User.IsHouseExpanded)
        {
            var count = isEnabled ? "AvatarListView.AdultTab.ExpandedCount" : "AvatarListView.AdultTab.ExpandedCount.Invalid";
            var full = isEnabled ? "AvatarListView.AdultTab.FullCount" : "AvatarListView.AdultTab.FullCount.Invalid";

            int houseBonusExpansion = Game.Mst.Config.HouseBonusExpansion.amount;
            int countMaxCalc = countMax + houseBonusExpansion;
            // The full marker uses the expanded capacity. Example: max 20 and bonus 5 mark a count
            // of 25 as full, while 22 shows as plain "22".
            var avatarCountText = avatarCount >= countMaxCalc ? Localization.Format(full, avatarCount) : avatarCount.ToString();

            var targetAt = Game.User.HouseExpandUntil.Value;
            countLabel.text = Localization.Format(count, avatarCountText, countMax, houseBonusExpansion);
            RemainTime.SetActive(true);
            remainTimeLabel.text = RemainTimeText(targetAt);
            // Disposing the earlier subscription keeps repeated redraws from stacking several
            // one-second timers on the same label.
            if (this.remainTimeTimer != null)
            {
                this.remainTimeTimer.Dispose();
            }
            // TakeWhile ends the stream once game time reaches the end time, and that completion
            // runs OnBonusExpandFinish. AddTo(this) disposes the subscription when this GameObject
            // is destroyed.
            this.remainTimeTimer = Observable.Interval(TimeSpan.FromSeconds(1))
                .TakeWhile(_ => GameTime.Now < targetAt)
                .Subscribe(_ => remainTimeLabel.text = RemainTimeText(targetAt), OnBonusExpandFinish).AddTo(this);
        }
        else
        {
            var avatarCountText = avatarCount >= countMax ? Localization.Format("AvatarListView.AdultTab.FullCount", avatarCount) : avatarCount.ToString();
            countLabel.text = Localization.Format("AvatarListView.AdultTab.Count", avatarCountText, countMax);
            RemainTime.SetActive(false);
        }
    }

    private string RemainTimeText(GameTime targetAt)
    {
        TimeSpan remainSpan = targetAt - GameTime.Now;

        // The cast drops fractional seconds, so 90.7 seconds left is formatted as 90.
        string remainText = GameTimeHelper.GetDateText((int)remainSpan.TotalSeconds);
        return Localization.Format("AvatarListView.AdultTab.BonusExpansion.RemainingTime", remainText);
    }

    private void OnBonusExpandFinish()
    {
        if (this.onBonusExpandFinish != null)
        {
            this.onBonusExpandFinish();
        }
    }

    public void PlayExpandEffect()
    {
        this.ResetExpandEffect();
        this.animator.enabled = true;
        this.effect.Show();
    }

    private void ResetExpandEffect()
    {
        // Clearing the controller and then reassigning the same one puts the Animator back in its
        // initial state, so the next PlayExpandEffect starts the animation from the beginning.
        var rac = this.animator.runtimeAnimatorController;
        this.animator.runtimeAnimatorController = null;
        this.animator.runtimeAnimatorController = rac;
        this.animator.enabled = false;
    }
}

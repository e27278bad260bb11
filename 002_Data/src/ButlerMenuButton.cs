/*
 * Configures one butler menu button for a menu Type: its title, its crystal, ticket or first-time
 * ribbon, and its click action. For house bonus expansion, the state comes from
 * Game.User.HouseExpandUntil. While an expansion is running, the title is replaced by a
 * remaining-time countdown that updates every second. When the countdown ends, the button is
 * rebuilt with the expired state.
 */
using System;
using UnityEngine;
using UniRx;

public class ButlerMenuButton : MonoBehaviour
{
    public enum Type
    {
        ButlerBringFriend,
        ConceptionPray,
        MyhouseBonusExpansion,
        TicketRoulette,
        SupplementalTutorialAgain,

        // 件数
        Count,
    }

    public enum BonusExpansionStatus
    {
        Start,
        Continue,
        FirstTime,
    }

    [SerializeField] private GameObject needCrystalRibbonObj;
    [SerializeField] private GameObject needTicketRibbonObj;
    [SerializeField] private GameObject firstTimeRibbonObj;

    [SerializeField] private UILabel buttonLabel;

    [SerializeField] private GameObject remainObj;
    [SerializeField] private UILabel remainTitleLabel;
    [SerializeField] private UILabel remainTimeLabel;

    private BonusExpansionStatus bonusExpansionStatus;
    private Action onClick;

    public BonusExpansionStatus MyHouseBonusExpansionStatus
    {
        get { return bonusExpansionStatus; }
    }

    public void Initialize(Type type, Action onClick)
    {
        // The status has to be updated inside UpdateButton before the ribbon checks run, because
        // FirstTime and NeedCrystal read it.
        UpdateButton(type);
        this.onClick = onClick;
    }

    private void UpdateButton(Type type)
    {
        var remain = false;

        if (type == Type.MyhouseBonusExpansion)
        {
            UpdateBonusExpansionStatus();

            if (MyHouseBonusExpansionStatus == BonusExpansionStatus.Continue)
            {
                remain = true;
            }
        }

        if (remain)
        {
            var targetAt = Game.User.HouseExpandUntil.Value;

            buttonLabel.gameObject.SetActive(false);
            remainObj.SetActive(true);

            remainTitleLabel.text = Localization.Get("ButlerMenuButton.Title.MyhouseBonusExpansion.Continue");
            remainTimeLabel.text = RemainTimeText(targetAt);

            // Ticks every second until the target time is reached. On completion it calls
            // UpdateButton again, which then sees the expired state, shows the normal title and
            // stops the countdown. AddTo stops the timer when this object is destroyed.
            UniRx.Observable.Interval(TimeSpan.FromSeconds(1)).TakeWhile(_ => GameTime.Now < targetAt).Subscribe(_ =>
            {
                remainTimeLabel.text = RemainTimeText(targetAt);
            }, () =>
            {
                UpdateButton(type);
            }).AddTo(this);
        }
        else
        {
            buttonLabel.gameObject.SetActive(true);
            remainObj.SetActive(false);

            // The localization key is built from the enum name, for example TicketRoulette gives
            // "ButlerMenuButton.Title.TicketRoulette".
            buttonLabel.text = Localization.Get(string.Format("ButlerMenuButton.Title.{0}", type));
        }

        needCrystalRibbonObj.SetActive(NeedCrystal(type));
        needTicketRibbonObj.SetActive(NeedTicket(type));
        firstTimeRibbonObj.SetActive(FirstTime(type));
    }

    private string RemainTimeText(GameTime targetAt)
    {
        TimeSpan remainTime = targetAt - GameTime.Now;

        // Fractional seconds are truncated, so 90.7 seconds remaining is shown as 90.
        var dateText = GameTimeHelper.GetDateText((int)remainTime.TotalSeconds);
        return Localization.Format("ButlerMenuButton.Title.MyhouseBonusExpansion.RemainingTime", dateText);
    }

    private void UpdateBonusExpansionStatus()
    {
        // No end time means the expansion has never been used. An end time at or before now means
        // it can be started again, and a future end time means it is still running.
        if (Game.User.HouseExpandUntil == null)
        {
            bonusExpansionStatus = BonusExpansionStatus.FirstTime;
        }
        else if (Game.User.HouseExpandUntil.Value <= GameTime.Now)
        {
            bonusExpansionStatus = BonusExpansionStatus.Start;
        }
        else
        {
            bonusExpansionStatus = BonusExpansionStatus.Continue;
        }
    }

    private bool NeedCrystal(Type type)
    {
        if (type == Type.ButlerBringFriend)
        {
            return true;
        }

        if (type == Type.ConceptionPray)
        {
            return true;
        }

        // Expansion costs crystals in every state except the first-time one, which shows the
        // first-time ribbon instead.
        if (type == Type.MyhouseBonusExpansion && FirstTime(type) == false)
        {
            return true;
        }

        return false;
    }

    private bool NeedTicket(Type type)
    {
        if (type == Type.TicketRoulette)
        {
            return true;
        }

        return false;
    }

    private bool FirstTime(Type type)
    {
        // Only the expansion button can report first time, because the status is updated only for
        // that type.
        if (type == Type.MyhouseBonusExpansion && MyHouseBonusExpansionStatus == BonusExpansionStatus.FirstTime)
        {
            return true;
        }

        return false;
    }

    public void OnClick()
    {
        if (onClick != null)
        {
            onClick();
        }
    }
}

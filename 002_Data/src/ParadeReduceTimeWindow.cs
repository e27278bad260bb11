/*
 * Shows a panel offering four ways to shorten the wait before the next parade can start, each
 * priced in coins or crystals, and carries out the chosen purchase. Initialize loads the cost
 * table from the current event settings, then UpdateView refreshes the button locks, icons, time
 * labels and price labels. The coin and crystal toggle handlers change the shared isCoin flag and
 * call UpdateView again. Each of the four reduce buttons leads into ReduceTime, which opens a
 * confirmation dialog and, on approval, sends the reduction request, then charges, closes the
 * window, reschedules the local notification and raises onImmediateReduce when the option leaves
 * zero seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ParadeReduceTimeWindow : WindowUI
{
    #region structs and enums
    /// <summary>
    /// One slot per reduce option; CostLabels, IconSprites, ReduceButtons and DisableObjects use
    /// the same four names, so each option's widgets line up by field name.
    /// </summary>
    [Serializable]
    private struct TimeLabels
    {
        public UILabel immediateHour;
        public UILabel shortHour;
        public UILabel middleHour;
        public UILabel longHour;
    }

    [Serializable]
    private struct CostLabels
    {
        public UILabel immediateHour;
        public UILabel shortHour;
        public UILabel middleHour;
        public UILabel longHour;
    }

    /// <summary>
    /// Used twice, once for coin icons and once for crystal icons; SwitchIcons shows one set and
    /// hides the other.
    /// </summary>
    [Serializable]
    private struct IconSprites
    {
        public UISprite immediateHour;
        public UISprite shortHour;
        public UISprite middleHour;
        public UISprite longHour;
    }

    [Serializable]
    private struct ReduceButtons
    {
        public UIButton immediateHour;
        public UIButton shortHour;
        public UIButton middleHour;
        public UIButton longHour;
    }

    /// <summary>
    /// For the selected currency the busy sprite is shown, and for the other currency the idle
    /// sprite is shown.
    /// </summary>
    [Serializable]
    private struct ButtonSprites
    {
        public UISprite busy;

        public UISprite idle;
    }

    /// <summary>
    /// Cover objects, each shown while its option's button is disabled by SwitchReduceLockButtons.
    /// </summary>
    [Serializable]
    private struct DisableObjects
    {
        public GameObject immediateHour;
        public GameObject shortHour;
        public GameObject middleHour;
        public GameObject longHour;
    }

    /// <summary>
    /// The ordinals 0 to 3 are used as indexes into activateCosts, so the list needs at least four
    /// entries in this order; reordering the members would pair buttons with other prices.
    /// </summary>
    private enum ReduceHour
    {
        Immediate,
        Short,
        Middle,
        Long
    }
    #endregion

    #region definition
    /// <summary>
    /// Divisor that turns each option's seconds into the whole minutes shown by SettingTimeLabels.
    /// </summary>
    private const int SecondToMinute = 60;
    /// <summary>
    /// The same id goes to both SetNotification and CancelNotification, so the cancel targets the
    /// parade notification that this window schedules.
    /// </summary>
    private const int EventParadeNotificationId = 2000;
    #endregion

    #region public idea

    #endregion

    #region private idea
    [SerializeField] private IconSprites coinIconSprites;
    [SerializeField] private IconSprites crystalIconSprites;
    [SerializeField] private CostLabels costLabels;
    [SerializeField] private TimeLabels timeLabels;
    [SerializeField] private ReduceButtons reduceButtons;
    [SerializeField] private ButtonSprites coinButtonSprites;
    [SerializeField] private ButtonSprites crystalButtonSprites;
    [SerializeField] private DisableObjects disableObjects;
    [SerializeField] private UIAvatarView avatarView;
    [SerializeField] private UIButton coinButton;
    [SerializeField] private UIButton crystalButton;

    /// <summary>
    /// Selected currency, starting on coins. Every view method reads it, so change it only through
    /// the two toggle handlers, which redraw afterwards.
    /// </summary>
    private bool isCoin = true;
    /// <summary>
    /// Null until Initialize runs. Each entry supplies the option's wait length in seconds and its
    /// money and crystal prices.
    /// </summary>
    private List<EvtParade.ActivateCost> activateCosts;
    #endregion

    #region event
    /// <summary>
    /// Raised only after a successful reduction whose option has a seconds value of zero.
    /// </summary>
    public Action onImmediateReduce;
    #endregion 

    #region unity method
    #endregion 
	
	#region public method

    #endregion 
	
	#region private method
    /// <summary>
    /// Must run before anything else here, because every other method indexes activateCosts.
    /// </summary>
    public void Initialize()
    {
        activateCosts = EvtParade.Current.setting.activateCost;
        LoadKnight();
        UpdateView();
    }

    /// <summary>パレード準備のために挨拶しているナイトを表示する</summary>
    private void LoadKnight()
    {
        avatarView.Load(DummyAvatarModelFactory.Knight());
        avatarView.Flip = false;
    }

    /// <summary>
    /// Only one of the two price methods runs, and it overwrites the same cost labels that the
    /// other currency would fill.
    /// </summary>
    private void UpdateView()
    {
        SwitchLockButtons();
        SwitchIcons();
        SwitchButtonIcons();
        SettingTimeLabels();
        if (isCoin) SettingCoinLabel();
        else SettingCrystalLabel();
    }

    /// <summary>現在使用している貨幣以外はロックする</summary>
    private void SwitchLockButtons()
    {
        coinButton.isEnabled = !isCoin;
        crystalButton.isEnabled = isCoin;
        SwitchReduceLockButtons();
    }

    /// <summary>短縮後のパレード再開時間が現在の再開時間以降になるボタンはロックする</summary>
    private void SwitchReduceLockButtons()
    {
        // Each option compares the current re-enable time with now plus that option's seconds. The
        // button is enabled, and its cover hidden, only when a re-enable time exists and lies
        // later than that. For example, with a restart due in 40 minutes, a 30-minute option is
        // enabled and a 60-minute option is disabled. With no re-enable time, all four options are
        // disabled.
        var now = GameTime.Now;
        GameTime nextTime;
        var enableTime = Game.User.ParadeBundle.Parade.ReEnableAt;
        bool isLock;

        nextTime = now + new TimeSpan(0, 0, activateCosts[(int)ReduceHour.Immediate].second);
        isLock = enableTime.HasValue && enableTime.Value > nextTime;
        reduceButtons.immediateHour.isEnabled = isLock;
        disableObjects.immediateHour.SetActive(!isLock);

        nextTime = now + new TimeSpan(0, 0, activateCosts[(int)ReduceHour.Short].second);
        isLock = enableTime.HasValue && enableTime.Value > nextTime;
        reduceButtons.shortHour.isEnabled = isLock;
        disableObjects.shortHour.SetActive(!isLock);

        nextTime = now + new TimeSpan(0, 0, activateCosts[(int)ReduceHour.Middle].second);
        isLock = enableTime.HasValue && enableTime.Value > nextTime;
        reduceButtons.middleHour.isEnabled = isLock;
        disableObjects.middleHour.SetActive(!isLock);

        nextTime = now + new TimeSpan(0, 0, activateCosts[(int)ReduceHour.Long].second);
        isLock = enableTime.HasValue && enableTime.Value > nextTime;
        reduceButtons.longHour.isEnabled = isLock;
        disableObjects.longHour.SetActive(!isLock);
    }

    /// <summary>現在使用している貨幣のアイコンを表示する</summary>
    private void SwitchIcons()
    {
        coinIconSprites.immediateHour.gameObject.SetActive(isCoin);
        coinIconSprites.shortHour.gameObject.SetActive(isCoin);
        coinIconSprites.middleHour.gameObject.SetActive(isCoin);
        coinIconSprites.longHour.gameObject.SetActive(isCoin);

        crystalIconSprites.immediateHour.gameObject.SetActive(!isCoin);
        crystalIconSprites.shortHour.gameObject.SetActive(!isCoin);
        crystalIconSprites.middleHour.gameObject.SetActive(!isCoin);
        crystalIconSprites.longHour.gameObject.SetActive(!isCoin);
    }

    /// <summary>現在使用している貨幣のボタンを表示する</summary>
    private void SwitchButtonIcons()
    {
        coinButtonSprites.busy.gameObject.SetActive(isCoin);
        coinButtonSprites.idle.gameObject.SetActive(!isCoin);
        crystalButtonSprites.busy.gameObject.SetActive(!isCoin);
        crystalButtonSprites.idle.gameObject.SetActive(isCoin);
    }

    private void SettingTimeLabels()
    {
        // Immediate shows fixed text with no duration. The other options divide seconds by 60
        // using integer division, so 1800 shows 30 and 90 shows 1.
        timeLabels.immediateHour.text = Localization.Format("ParadeReduceTimeWindow.Immediate" + ".Text");
        timeLabels.shortHour.text = Localization.Format("ParadeReduceTimeWindow.RemainTime" + ".Text",
                                                         activateCosts[(int) ReduceHour.Short].second/SecondToMinute);
        timeLabels.middleHour.text = Localization.Format("ParadeReduceTimeWindow.RemainTime" + ".Text",
                                                          activateCosts[(int) ReduceHour.Middle].second/SecondToMinute);
        timeLabels.longHour.text = Localization.Format("ParadeReduceTimeWindow.RemainTime" + ".Text",
                                                        activateCosts[(int) ReduceHour.Long].second/SecondToMinute);
    }

    /// <summary>
    /// Writes each option's money price; SettingCrystalLabel writes crystal prices into the same
    /// labels.
    /// </summary>
    private void SettingCoinLabel()
    {
        costLabels.immediateHour.text = activateCosts[(int) ReduceHour.Immediate].money.ToString();
        costLabels.shortHour.text = activateCosts[(int) ReduceHour.Short].money.ToString();
        costLabels.middleHour.text = activateCosts[(int) ReduceHour.Middle].money.ToString();
        costLabels.longHour.text = activateCosts[(int) ReduceHour.Long].money.ToString();
    }

    private void SettingCrystalLabel()
    {
        costLabels.immediateHour.text = activateCosts[(int) ReduceHour.Immediate].crystal.ToString();
        costLabels.shortHour.text = activateCosts[(int) ReduceHour.Short].crystal.ToString();
        costLabels.middleHour.text = activateCosts[(int) ReduceHour.Middle].crystal.ToString();
        costLabels.longHour.text = activateCosts[(int) ReduceHour.Long].crystal.ToString();
    }

    /// <summary>
    /// The toggle handlers only set isCoin and redraw. SwitchLockButtons keeps the toggle for the
    /// currency already selected disabled.
    /// </summary>
    public void OnCoinButtonClicked()
    {
        isCoin = true;
        UpdateView();
    }

    public void OnCrystalButtonClicked()
    {
        isCoin = false;
        UpdateView();
    }

    /// <summary>
    /// Each reduce handler passes its enum ordinal as the activateCosts index.
    /// </summary>
    public void OnImmediateReduceButtonClicked()
    {
        ReduceTime((int)ReduceHour.Immediate);
    }

    public void OnShortReduceButtonClicked()
    {
        ReduceTime((int)ReduceHour.Short);
    }

    public void OnMiddleReduceButtonClicked()
    {
        ReduceTime((int)ReduceHour.Middle);
    }

    public void OnLongReduceButtonClicked()
    {
        ReduceTime((int)ReduceHour.Long);
    }

    /// <summary>
    /// The callbacks below capture reduceHour and read activateCosts again when they run, after the
    /// player confirms.
    /// </summary>
    private void ReduceTime(int reduceHour)
    {
        // The coin balance is checked only after the player confirms. If it is short, a message is
        // shown and no request is sent.
        if (isCoin)
        {
            var window = ButlerUseMoneyWindow.GenerateYesNo(activateCosts[reduceHour].money,
                                                             Localization.Get(
                                                                              "ParadeReduceTimeWindow.ConfirmWindow.Money" +
                                                                              ".Message"));
            window.onOK = (md) =>
            {
                if (Game.User.IsEnoughMoney(activateCosts[reduceHour].money) == false)
                {
                    ConfirmWindow.GenerateOK(Localization.Get("ParadeReduceTimeWindow.NotEnoughMoney"));
                    return;
                }

                // The Done callbacks run in the chained order. The local coin balance drops only
                // once the request succeeds, then the window closes, the notification is
                // rescheduled from the new wait, and last the zero-second case raises
                // onImmediateReduce.
                Game.User.ParadeBundle.Parade.ReduceReEnableTime(activateCosts[reduceHour].second)
                    .WithLock(UIManager.LockType.Transparent)
                    .Done(_ =>
                    {
                        UseMoney(activateCosts[reduceHour].money);
                    })
                    .Done(_ =>
                    {
                        Close();
                    })
                    .Done(_ =>
                    {
                        UpdateParadeNotification();
                    })
                    .Done(_ =>
                    {
                        if (activateCosts[reduceHour].second == 0) if (onImmediateReduce != null) onImmediateReduce();
                    })
                    .Conflict((message) => OnConflictWindow(message)).AddTo(this);
            };
        }
        else
        {
            var window = ButlerUseCrystalWindow.GenerateYesNo(activateCosts[reduceHour].crystal,
                                                               Localization.Get(
                                                                                "ParadeReduceTimeWindow.ConfirmWindow.Crystal" +
                                                                                ".Message"));
            // The crystal dialog supplies applyMethod. After success it is called with the crystal
            // price instead of deducting here.
            window.onUseCrystal = (applyMethod) =>
            {
                Game.User.ParadeBundle.Parade.ReduceReEnableTimeWithCrystal(activateCosts[reduceHour].second)
                    .WithLock(UIManager.LockType.Transparent)
                    .Done(_ =>
                    {
                        applyMethod(activateCosts[reduceHour].crystal, Vector3.zero);
                    })
                    .Done(_ =>
                    {
                        Close();
                    })
                    .Done(_ =>
                    {
                        UpdateParadeNotification();
                    })
                    .Done(_ =>
                    {
                        if (activateCosts[reduceHour].second == 0) if (onImmediateReduce != null) onImmediateReduce();
                    })
                    .Conflict((message) => {
                        OnConflictWindow(message);
                        window.Close();
                    }).AddTo(this);
            };
        }
    }

    /// <summary>
    /// Reads the wait remaining after the reduction. If the restart would fall after the event
    /// ends, the notification is cancelled. Otherwise one is scheduled, but only when parade
    /// notifications are on and the moment is outside silent time. For example, with the event
    /// ending in 20 minutes and remainSec at 1800, it is cancelled.
    /// </summary>
    private void UpdateParadeNotification()
    {
        var remainSec = Game.User.ParadeBundle.Parade.SecondsUntilReEnable;

        if (GameTime.Now.AddSeconds(remainSec) > EvtParade.Current.endAt)
        {
            LocalNotificationManager.CancelNotification(EventParadeNotificationId);
            return;
        }

        if (Game.User.notification.Check(NotificationModel.Type.Parade))
        {
            if (NotificationModel.CheckSilentTime(remainSec) == false)
            {
                var message = Localization.Get("Parade.CanNextParade.Notification");
                LocalNotificationManager.SetNotification(message, remainSec, EventParadeNotificationId);
            }
        }
    }

    /// <summary>
    /// Plays a falling-coin icon with the negated amount, then lowers the local balance. This
    /// method relies on the caller's IsEnoughMoney check.
    /// </summary>
    private void UseMoney(int money)
    {
        SingletonBehaviour<IconLauncher>.Instance.CreateFallMoneyIcon(Vector3.zero,-money);
        Game.User.Money -= money;
    }

    /// <summary>
    /// Redrawing after OK re-evaluates every button against the current re-enable time.
    /// </summary>
    private void OnConflictWindow(string conflictMessage)
    {
        var window = ConfirmWindow.GenerateOK(conflictMessage);
        window.onOK = (_) => { UpdateView(); };
    }
    #endregion 
}

/*
 * Screen where the buyer states their age band before buying crystals. Initialize either shows the
 * age buttons or, once the configured stop time has passed, hides them and shows a stop notice
 * instead. Choosing 20 or over reports the result at once with a value of 0. The two younger bands
 * first open a parent-consent window, and only its OK button starts the receipt check. The
 * callback then receives the selected age and the value that check returns. A separate button
 * pushes a wall-ads screen onto this view's navigation.
 */
using System;
using UniRx;
using UniPromise;
using UnityEngine;

public class AgeVerificationView : BaseUI
{
    [SerializeField]
    private GameObject wallAdsButton;

    [SerializeField]
    private GameObject wallAdCampaignIcon;

    [SerializeField]
    private GameObject verificationContents;

    [SerializeField]
    private UILabel stopLabel;

    private ConfirmWindow confirmWindow;
    /// <summary>
    /// Remembered between the button tap and the asynchronous receipt check, because the confirm
    /// window's OK callback carries no age of its own.
    /// </summary>
    private Age selectedAge;

    private WallAdsView wallAdsView;

    public enum Age
    {
        Under16,
        Under19,
        Over20,
    }

    /// <summary>
    /// Invoked with the chosen age and either 0 (20 or over) or the value returned by the receipt
    /// check.
    /// </summary>
    public Action<Age, int> OnVerified;

    public void Initialize()
    {
        wallAdsButton.SetActive(Game.Env.WallAdEnabled);
        wallAdCampaignIcon.SetActive(Game.Evt.IsWallAd);

        if (GameTime.Now >= Game.Config.BuyStopTime)
        {
            verificationContents.SetActive(false);
            stopLabel.gameObject.SetActive(true);

            // The format depends on the stop time, so zero parts are not printed. 00:00 uses
            // "Format", 15:00 uses "FormatHour", and 15:30 uses "FormatHourMinute".
            var format = (Game.Config.BuyStopTime.Hour == 0 && Game.Config.BuyStopTime.Minute == 0) ? Localization.Get("CrystalCharge.BuyStop.Format") :
                         (Game.Config.BuyStopTime.Minute == 0) ? Localization.Get("CrystalCharge.BuyStop.FormatHour") :
                                                                 Localization.Get("CrystalCharge.BuyStop.FormatHourMinute");

            var time = Game.Config.BuyStopTime.ToString(format);
            stopLabel.text = Localization.Format("CrystalCharge.BuyStop", time);
        }
        else
        {
            verificationContents.SetActive(true);
            stopLabel.gameObject.SetActive(false);
        }
    }

    public void OnUnder16ButtonClicked()
    {
        selectedAge = Age.Under16;
        ConfirmParentAgree();
    }

    public void OnUnder19ButtonClicked()
    {
        selectedAge = Age.Under19;
        ConfirmParentAgree();
    }

    public void OnOver20ButtonClicked()
    {
        selectedAge = Age.Over20;
        OnVerified(Age.Over20, 0);
    }

    private void ConfirmParentAgree()
    {
        // The window is created only once; while confirmWindow is set, later taps on either
        // young-age button open nothing new.
        if (confirmWindow == null)
        {
            confirmWindow = SingletonBehaviour<UIManager>.Instance.
                PresentUI<ConfirmWindow>("AgeConfirmWindow", null);

            confirmWindow.onOK = CheckPurchaceLimit;
        }
    }

    private void CheckPurchaceLimit(ConfirmWindow confirm)
    {
        // The lock blocks input during the request, and AddTo(this) ties the pending result to
        // this component's lifetime.
        Api.UserApi.CheckReceipt().WithLock(UIManager.LockType.Transparent).Done(price =>
        {
            OnVerified(selectedAge, price);
        }).AddTo(this);
    }

    /// <summary>
    /// Returns 5000 for Under16 and 10000 for Under19, and -1 for every other value, including
    /// Over20.
    /// </summary>
    public static int PurchaseLimit(Age age)
    {
        if (age == Age.Under16)
        {
            return 5000;
        }
        else if (age == Age.Under19)
        {
            return 10000;
        }

        return -1;
    }

    public void OnAdsButtonClicked()
    {
        // Once the wall-ads view exists, further taps return early instead of pushing a second
        // copy.
        if (wallAdsView != null)
        {
            return;
        }

        wallAdsView = SingletonBehaviour<UIManager>.Instance.GenerateUI<WallAdsView>();
        navigation.BaseUI.AddChild(wallAdsView, true);
        navigation.PushUI(wallAdsView, true);
    }
}

/*
 * Hosts the crystal purchase screen in a window. One frame after Start it creates a single
 * CrystalChargeView, pushes it onto the local navigation, and records through OnPaid whether a
 * purchase succeeded. ForceTimeSale and ForceAssortmentSale must be called before that frame so
 * that the view opens on the requested sale tab.
 */
using System;
using UnityEngine;
using UniRx;

public class CrystalChargeWindow : WindowUI {
    private CrystalChargeView chargeView;
    private AgeVerificationView verificationView;
    private bool charged;

    private bool forceTimeSale = false;
    private bool forceAssortmentSale = false;

    public Action onWillDisappear;

    public bool Charged {
        get { return charged; }
    }

    private void Start()
    {
        // Passes Over20 and a month total of 0, so the monthly limit check in InAppProductListView
        // never disables a product.
        Observable.Return (Unit.Default).DelayFrame(1).Subscribe (_ => {
            OnAgeVerification (AgeVerificationView.Age.Over20, 0);
        });
    }

    public void ForceTimeSale()
    {
        forceTimeSale = true;
    }

    public void ForceAssortmentSale()
    {
        forceAssortmentSale = true;
    }

    private void OnAgeVerification(AgeVerificationView.Age age, int monthTotalPrice)
    {
        // The null check means later calls create nothing. The time sale wins when both force
        // flags are set.
        if (chargeView == null) {
            chargeView = SingletonBehaviour<UIManager>.Instance.GenerateUI<CrystalChargeView>();
            localNavigation.PushUI(chargeView,true);
            chargeView.OnPaid = OnCrystalCharged;
            chargeView.Initialize (age, monthTotalPrice);
            if (forceTimeSale) {
                chargeView.ForceOpenTimeSaleView ();
            } else if (forceAssortmentSale) {
                chargeView.ForceOpenAssortmentView ();
            }
            AddChild(chargeView, true);
        }
    }

    private void OnCrystalCharged()
    {
        charged = true;
    }

    /// <summary>
    /// Every WallAdsView on the local navigation has its web view hidden when the window starts to
    /// disappear.
    /// </summary>
    protected override void WillDisappear ()
    {
        base.WillDisappear ();
        if (onWillDisappear != null) {
            onWillDisappear ();
        }

        // WallAdsView.WinodowNavigation.HideWebView
        foreach(BaseUI baseUI in localNavigation.UIs){
            WallAdsView wallAdsView = baseUI as WallAdsView;
            if(wallAdsView == null){
                continue;
            }
            wallAdsView.HideWebView();
        }
    }

    /// <summary>
    /// onWillDisappear is invoked again on destroy, so one window can call its subscriber twice.
    /// </summary>
    private void OnDestroy()
    {
        if (onWillDisappear != null) {
            onWillDisappear ();
        }
    }
}

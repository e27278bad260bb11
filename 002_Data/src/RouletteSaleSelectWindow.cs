/*
 * Presents a roulette sale as two purchase choices, single play and multiple play, and fills their
 * price, discount and description labels from the roulette's Sale. Initialize must be called
 * before the window is shown because it stores the sale these labels read. The buttons invoke
 * onBuySinglePlay or onBuyMutiplePlay when assigned. Close plays moveSe when one is set.
 */
using System;
using UnityEngine;

/// <summary>
/// 購入選択ウィンドウ
/// </summary>
public class RouletteSaleSelectWindow : BaseUI
{
    #region SerializeField

    [SerializeField]
    private UILabel termLabel;
    [SerializeField]
    private UILabel attentLabel;
    [SerializeField]
    private ButtonContent singleButtonContent;
    [SerializeField]
    private ButtonContent mutipleButtonContent;

    [SerializeField]
    private string moveSe;

	[SerializeField]
    private GameObject termObject;
    [Serializable]
    public class ButtonContent
    {
        // セール割引率
        public UILabel discountLabel;
        // セール説明文
        public UILabel descriptionLabel;
        // 料金
        public UILabel priceLable;
    }

    #endregion

    public Action onBuySinglePlay;
    public Action onBuyMutiplePlay;

    private OprRoulette roulette;
    private OprRouletteSale currentSale;
    #region publicMethod
    public void Initialize(OprRoulette roulette)
    {
        this.roulette = roulette;
        currentSale = roulette.Sale;
        
        UpdateView();
    }
    #endregion

    #region privateMethod

    public override void Close(bool animation)
    {
        base.Close(animation);
        if (!string.IsNullOrEmpty(moveSe))
        {
            SingletonBehaviour<SoundManager>.Instance.PlaySound(moveSe);
        }
    }

    private void UpdateView()
    {
		// The term row is shown only when the roulette has an end date; SetLabels fills it under
		// the same condition.
		termObject.SetActive(roulette.endAt != null);
        SetButtonContents();
        SetLabels();
    }

    private void SetLabels()
    {
        if (roulette.endAt != null)
        {
            termLabel.text = Localization.Format("RouletteView.NextPeriod",
                roulette.endAt.Value.ToString("M/d"));
        }

        attentLabel.text = Localization.Format("Roulette.SaleSelect.Attent", roulette.price);
    }

    private void SetButtonContents()
    {
        // 1回購入
        singleButtonContent.discountLabel.text = Localization.Format("Roulette.SaleSelect.Discount", CalcDiscountSingle()); 
        singleButtonContent.priceLable.text = currentSale.singlePlayPrice.ToString();

        // 複数回購入
        mutipleButtonContent.discountLabel.text = Localization.Format("Roulette.SaleSelect.Multiple.Discount", currentSale.multiplePlayCount - 1);
        // The multiple-play discount label above gets one less than the play count, so 5 plays
        // show 4, while the description uses the full count.
        mutipleButtonContent.descriptionLabel.text = Localization.Format("Roulette.SaleSelect.Description", currentSale.multiplePlayCount);
        mutipleButtonContent.priceLable.text = currentSale.multiplePlayPrice.ToString();
    }

    /// <summary> 1回購入に切り替えたときの割引率を計算する </summary>
    private int CalcDiscountSingle()
    {
        // Computes the percentage off the regular price with truncating integer division: price
        // 300 and sale 210 give 90*100/300 = 30, and price 300 with sale 200 gives 33. It needs a
        // nonzero roulette.price.
        int discountAmount = roulette.price - currentSale.singlePlayPrice;
        discountAmount = (discountAmount * 100) / roulette.price;
        return discountAmount;
    }

    #region コールバック

    public void OnBuySinglePlay()
    {
        if (onBuySinglePlay != null)
        {
            onBuySinglePlay();
        }
    }

    public void OnBuyMutiplePlay()
    {
        if (onBuyMutiplePlay != null)
        {
            onBuyMutiplePlay();
        }
    }

    #endregion
    #endregion

}

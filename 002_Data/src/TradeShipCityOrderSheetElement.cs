/*
 * One selectable order sheet icon in the receive list. Initialize stores the city and click
 * callback, hides the selection marker and picks one of three looks. No order for the sheet gives
 * the route lock, trust below the sheet's requirement gives the trust lock, and anything else
 * gives the unlocked view with rewards and difficulty. The Selection setter toggles the marker and
 * replays the tap animation, and OnClick hands this element to the owner's callback.
 */
using UnityEngine;
using System;

/// <summary>
/// 貿易船依頼受け取り画面の依頼アイコン
/// </summary>
public class TradeShipCityOrderSheetElement : MonoBehaviour {
	[SerializeField] GameObject unlockedView;
	[SerializeField] GameObject lockedView;

	[SerializeField] TradeShipCityOrderDifficultyWidget difficulty;
	[SerializeField] GameObject selection;
    [SerializeField] TradeShipCityOrderRewardWidget cityOrderReward;
	[SerializeField] Animator tapAnimator;

    [SerializeField] TradeShipCityOrderDifficultyWidget lockedDifficulty;
    [SerializeField] GameObject requiredTrustPointView;
    [SerializeField] UILabel requiredTrustPointLabel;

    [SerializeField] GameObject notAvailableLabel;

    public Model.MstCityOrderSheet MstCityOrderSheet { get; private set; }

    TradeShipCityModel city;
    Action<TradeShipCityOrderSheetElement> onClick;

    public void Initialize(TradeShipCityModel city, Model.MstCityOrderSheet mstOrderSheet, Model.MstCityOrder mstOrder, Action<TradeShipCityOrderSheetElement> onClick) {
        this.city = city;
        this.onClick = onClick;
        MstCityOrderSheet = mstOrderSheet;

        selection.gameObject.SetActive(false);

        // 依頼がない == どこか他の街からこの街に来る依頼がない = 行き先が解放されていないのでクリックできない
        if(mstOrder != null) {
            // The check is strictly below, so trust equal to RequiredTrust unlocks, e.g. 10
            // against 10.
            if(city.TrustPoint < mstOrderSheet.RequiredTrust) {
                SetupLockViewByTrust(mstOrderSheet);
            }else {
                SetupUnlockedView(mstOrderSheet);
            }
        }
        else {
            SetupLockViewByRoute(mstOrderSheet);
        }
    }

    private void SetupUnlockedView(Model.MstCityOrderSheet mstOrderSheet) {
        unlockedView.SetActive(true);
        lockedView.SetActive(false);
        cityOrderReward.Initialize(city, mstOrderSheet);
        difficulty.Volume = mstOrderSheet.Volume;
    }

    // 近隣の街でない時
    private void SetupLockViewByRoute(Model.MstCityOrderSheet mstOrderSheet) {
        unlockedView.SetActive(false);
        lockedView.SetActive(true);
        lockedDifficulty.Volume = mstOrderSheet.Volume;
        // The route lock hides the trust requirement and shows the not-available label; the trust
        // lock does the opposite.
        requiredTrustPointView.SetActive(false);
        notAvailableLabel.SetActive(true);
    }

    private void SetupLockViewByTrust(Model.MstCityOrderSheet mstOrderSheet) {
        unlockedView.SetActive(false);
        lockedView.SetActive(true);
        lockedDifficulty.Volume = mstOrderSheet.Volume;
        requiredTrustPointView.SetActive(true);
        requiredTrustPointLabel.text = mstOrderSheet.RequiredTrust.ToString();
        notAvailableLabel.SetActive(false);
    }

    public bool Selection {
        set {
            selection.gameObject.SetActive(value);

            if(value) {
                tapAnimator.Play("Start");
            }
        }
    }

    public void OnClick() {
        // Passes this element so the owner can read its MstCityOrderSheet.
        onClick(this);
    }
}

/*
 * Displays the reward breakdown for one balloon point value: base and campaign-boosted balloon
 * points, trend bonus, rank, experience and money. InitializeView fills every label;
 * UpdateFeverView is public so the campaign part can be refreshed alone. The campaign block, its
 * end date and time, and the multiplied point text appear only while the current balloon event
 * reports a fever; otherwise the block is hidden and the raw point value is shown.
 */
using System;
using UnityEngine;

public class BalloonRewardDetailUI : MonoBehaviour
{
    [SerializeField] UILabel balloonRewardPointLabel;
    [SerializeField] UILabel balloonRewardTrendBonusLabel;
    [SerializeField] UILabel balloonRewardRankLabel;
    [SerializeField] UILabel balloonRewardExpLabel;
    [SerializeField] UILabel balloonRewardMoneyLabel;
    [SerializeField] GameObject campaignInfoObj;
    [SerializeField] UILabel campaignMagnificationLabel;
    [SerializeField] UILabel campaignEndDateLabel;
    [SerializeField] UILabel campaignEndTimeLabel;
    [SerializeField] UILabel campaignBasePointLabel;

    public void InitializeView(BalloonModel.Point reward)
    {
        UpdateFeverView(reward);
        SetBonusLabel(reward);
        SetBalloonRewardLabels(reward);
    }

    void SetBalloonRewardLabels(BalloonModel.Point reward)
    {
        balloonRewardRankLabel.text = reward.rankPoint.ToString();
        balloonRewardExpLabel.text = reward.expPoint.ToString();
        balloonRewardMoneyLabel.text = reward.money.ToString();
    }

    void SetBonusLabel(BalloonModel.Point reward)
    {
        int total = EvtBalloon.Current.GetTotalKingTrend(reward.balloonPoint);
        // The "+0;-0" format always shows a sign: 12 becomes "+12", -3 becomes "-3", and zero uses
        // the first section, giving "+0".
        balloonRewardTrendBonusLabel.text = total.ToString("+0;-0");
    }

    public void UpdateFeverView(BalloonModel.Point reward)
    {
        if (EvtBalloon.Current.IsFever)
        {
            var fever = EvtBalloon.Current.CurrentFever;
            campaignInfoObj.SetActive(true);
            campaignMagnificationLabel.text = string.Format(Localization.Get("BalloonView.Campaign.FesPointBonus"), fever.magnification.ToString("F1"));
            campaignEndDateLabel.text = fever.endAt.ToString("M/d");
            campaignEndTimeLabel.text = string.Format(Localization.Get("BalloonView.Campaign.EndTime"), fever.endAt.ToString("H:mm"));
            // The boosted value is rounded up before display, so 15 points with magnification 1.5
            // (22.5) shows 23, while the base label keeps 15.
            balloonRewardPointLabel.text = string.Format(Localization.Get("BalloonView.Campaign.CampaignPoint"), ((int)Math.Ceiling(reward.balloonPoint * fever.magnification)).ToString());
            campaignBasePointLabel.text = string.Format(Localization.Get("BalloonView.Campaign.BasePoint"), reward.balloonPoint.ToString());
        }
        else
        {
            campaignInfoObj.SetActive(false);
            // This branch hides the campaign block, so the base-point and end-time labels left
            // over from a fever are not visible.
            balloonRewardPointLabel.text = string.Format(Localization.Get("BalloonView.Campaign.Point"), reward.balloonPoint.ToString());
        }
    }
}

/*
 * Shows a sheet's reward money and trust points, plus either rank points or friendship points
 * depending on the city. When the city has no next level, the rank point view is shown and the
 * friendship view hidden; otherwise it is the reverse.
 */
using UnityEngine;

public class TradeShipCityOrderRewardWidget : MonoBehaviour {
    [SerializeField] UILabel rewardMoneyLabel;
    [SerializeField] UILabel rewardTrustPointLabel;
    [SerializeField] UILabel rewardFriendshipPointLabel;
    [SerializeField] UILabel rewardRankPointLabel;
    [SerializeField] GameObject rankPointView;
    [SerializeField] GameObject friendshipPointView;

    public void Initialize(TradeShipCityModel city, Model.MstCityOrderSheet mstOrderSheet) {
        rewardMoneyLabel.text = mstOrderSheet.RewardMoney.ToString();
        rewardTrustPointLabel.text = mstOrderSheet.RewardTrustPoint.ToString();
        if(!city.IsExistNextLevel) {
            rankPointView.SetActive(true);
            friendshipPointView.SetActive(false);
            rewardRankPointLabel.text = mstOrderSheet.RewardRankPoint.ToString();
        }else {
            rankPointView.SetActive(false);
            friendshipPointView.SetActive(true);
            rewardFriendshipPointLabel.text = mstOrderSheet.RewardFriendshipPoint.ToString();
        }
    }
}

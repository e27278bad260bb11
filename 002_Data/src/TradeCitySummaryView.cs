/*
 * Fills a city summary with its name, icon and travel time, plus dress code and friendship slider
 * for cities other than home. Setup works from a trade ship, a city and an optional route.
 * SetupForUnavailable shows only the name and icon, with a dash for the time.
 */
using UnityEngine;
using Model;

public class TradeCitySummaryView : MonoBehaviour
{
    [SerializeField] private UILabel cityNameLabel;
    [SerializeField] private TradeCityIcon tradeCityIcon;
    [SerializeField] private UILabel timeLabel;
    [SerializeField] private UILabel dressCodeLevelLabel;
    [SerializeField] private TradeCityFriendshipStepSlider friendshipStepSlider;
    [SerializeField] private GameObject friendship;
    [SerializeField] private GameObject dressCode;

    public void Setup(TradeShipModel tradeShip, TradeShipCityModel city, MstOceanRoute mstOceanRoute)
    {
        ApplyCityName(city.MstCity);

        if (mstOceanRoute != null) {
            // The route's required time for this ship is turned into whole seconds for the
            // hour-minute text; 90 minutes gives 5400.
            var travelTime = (int)mstOceanRoute.RequiredMinutes(tradeShip).TotalSeconds;
            timeLabel.text = GameTimeHelper.GetHourMiniteText(travelTime, false);
        }
        else {
            timeLabel.text = "-";
        }

        // ホームのときは非表示
        if (city != null) {
            // At home both views are hidden, but the label and slider are still filled.
            dressCode.SetActive(!city.MstCity.IsHome);
            dressCodeLevelLabel.text = city.MstCity.DressCode.ToString();
            friendship.SetActive(!city.MstCity.IsHome);
            friendshipStepSlider.Initialize(city.FriendshipLevel);
        }
        else {
            dressCode.SetActive(false);
            friendship.SetActive(false);
        }
    }

    public void SetupForUnavailable(TradeShipModel tradeShip, MstCity mstCity)
    {
        ApplyCityName(mstCity);

        timeLabel.text = "-";
        dressCode.SetActive(false);
        friendship.SetActive(false);
    }

    private void ApplyCityName(MstCity mstCity)
    {
        cityNameLabel.text = mstCity.Name;
        tradeCityIcon.MstCity = mstCity;
    }
}

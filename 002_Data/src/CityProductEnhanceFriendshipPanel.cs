/*
 * Looks up the bonus success rate for the city's friendship level and keeps it in bonusRate, which
 * the view passes to the confirm window. It also shows the level on the slider and displays either
 * the "+N%" bonus view or the no-bonus view.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>Panel for representing a friendship level and bonus rate for Product Enhance view.</summary>
public class CityProductEnhanceFriendshipPanel : MonoBehaviour
{
	[SerializeField] TradeCityFriendshipStepSlider friendshipSlider;
	[SerializeField] UILabel friendshipBonusLabel;
	[SerializeField] GameObject friendshipBonusView;
	[SerializeField] GameObject nonFriendshipBonusView;

	public int bonusRate { get; private set; }

	/// <summary>Initializes a friendship panel.</summary>
	public void Initialize(TradeShipCityModel city)
	{
		this.bonusRate = Game.Mst.TradeSetting.EnhanceFriendshipProbability(city.FriendshipLevel);

		// A rate of 0 or less counts as no bonus.
		var bonusExists = (0 < bonusRate);

		friendshipSlider.Initialize(city.FriendshipLevel);

		friendshipBonusLabel.text = string.Format("+{0}%", bonusRate);
		friendshipBonusView.gameObject.SetActive(bonusExists);
		nonFriendshipBonusView.gameObject.SetActive(!bonusExists);
	}
}

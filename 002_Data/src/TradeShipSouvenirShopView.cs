/*
 * Builds the souvenir shop as two tabs, a costume panel and a decoration panel, for the given
 * city. Each tab gets that city's souvenir list for the category. The first tab is selected one
 * frame after the tabs are set.
 */
using System.Collections.Generic;
using UniRx;

public class TradeShipSouvenirShopView : NavigationTabUI
{
	List<BaseUI> uis;

	TradeShipCityModel city;

	public void Initialize(TradeShipCityModel city)
	{
		this.city = city;

		uis = new List<BaseUI>();
		// Tab order follows insertion: costumes at index 0, decorations at index 1.
		TradeShipSouvenirShopPanel costumePanel = SingletonBehaviour<UIManager>.Instance.GenerateUI<TradeShipSouvenirShopPanel>();
		costumePanel.InitializeCostume(this.city, this.city.MstCity.CostumePatternSouvenirs);
		uis.Add(costumePanel);

		TradeShipSouvenirShopPanel decorationPanel = SingletonBehaviour<UIManager>.Instance.GenerateUI<TradeShipSouvenirShopPanel>();
		decorationPanel.InitializeDecoration(this.city, this.city.MstCity.DecorationFacilitySouvenirs);
		uis.Add(decorationPanel);
		SetTabUIs(uis, 1);

		// The tab selection is deferred by one frame instead of being made right away in this
		// call.
		Observable.ReturnUnit()
			.DelayFrame(1)
			.Subscribe(_ => tabBarController.SelectedIndex = 0)
			.AddTo(this);
	}
}

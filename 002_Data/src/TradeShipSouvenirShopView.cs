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
		TradeShipSouvenirShopPanel ui = SingletonBehaviour<UIManager>.Instance.GenerateUI<TradeShipSouvenirShopPanel>();
		ui.InitializeCostume(this.city, this.city.MstCity.CostumePatternSouvenirs);
		uis.Add(ui);

		TradeShipSouvenirShopPanel ui2 = SingletonBehaviour<UIManager>.Instance.GenerateUI<TradeShipSouvenirShopPanel>();
		ui2.InitializeDecoration(this.city, this.city.MstCity.DecorationFacilitySouvenirs);
		uis.Add(ui2);
		// Tab content is registered now, but the first tab is selected one frame later, once the
		// tab bar has set itself up.
		SetTabUIs(uis, 1);

		Observable.ReturnUnit()
			.DelayFrame(1)
			.Subscribe(_ => tabBarController.SelectedIndex = 0)
			.AddTo(this);
	}
}

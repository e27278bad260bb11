/*
 * Shows one staged container in the staging list with its container widget and, only for
 * money-bought containers, its shop price, and reports taps back to the list view through the
 * stored callback.
 */
using System;
using UnityEngine;

public class TradeShipStagingContainerElement : MonoBehaviour {
	[SerializeField]
	Transform contaienrWidgetRoot;
	
	[SerializeField]
	Prefab containerWidgetPrefab;

	[SerializeField]
	GameObject priceView;

	[SerializeField]
	UILabel priceLabel;

	Action<TradeShipStagingContainerElement> onSelect;
	
	TradeShipStagingProductContainerModel stagingContainer;
	public TradeShipStagingProductContainerModel StagingProductContainer {
		get { return this.stagingContainer; }
	}

	TradeShipProductContainerWidget containerWidget;

	public void Initialize (TradeShipStagingProductContainerModel stagingContainer, Action<TradeShipStagingContainerElement> onSelect) {

		this.stagingContainer 		= stagingContainer;
		this.onSelect				= onSelect;

		// The widget is created on the first Initialize only. Recycled elements reuse it with new
		// data.
		if (this.containerWidget == null) {
			this.containerWidget = this.containerWidgetPrefab.InstantiateTo<TradeShipProductContainerWidget>(contaienrWidgetRoot);
		}

		this.containerWidget.Initialize(stagingContainer);

		if(stagingContainer.IsBoughtMoney) {
			this.priceView.SetActive(true);
			this.priceLabel.text = stagingContainer.ShopPrice.ToString();
		} else {
			this.priceView.SetActive(false);
			// The label is cleared so a recycled element does not keep the previous price.
			this.priceLabel.text = string.Empty;
		}

	}

	/// <summary>
	/// Passes this element to the callback stored by Initialize, if one was given.
	/// </summary>
	void OnSelect () {
		if (this.onSelect != null) {
			this.onSelect(this);
		}
	}
}

/*
 * Shows the top area of the screen: a grid of every enhanceable product in the city while no
 * material is chosen, or before/after previews of the chosen material. The titles are localized
 * with the city's enhance-group text. The grid is built once in Initialize, and the
 * selectedMaterial subscription toggles the two views and rebuilds the previews on each change.
 */
using System;
using UnityEngine;
using UniRx;
using Model;

/// <summary>Topside panel of "Product Enhancing" screen.</summary>
public class CityProductEnhanceTopPanel : MonoBehaviour
{
	[SerializeField] Prefab elementPrefab;

	[SerializeField] GameObject topViewMaterialUnselected;
	[SerializeField] GameObject topViewMaterialSelected;

	[SerializeField] UIGrid selectableMaterialElementGrid;
	[SerializeField] Transform beforeElementPosition;
	[SerializeField] Transform afterElementPosition;

	[SerializeField] UILabel UnselectedTitleLabel;
	[SerializeField] UILabel SelectedMessageLabel;


	/// <summary>Initialize a top panel.</summary>
	public void Initialize(TradeShipCityModel city, IReadOnlyReactiveProperty<MstEnhanceProduct> selectedMaterial)
	{
		var grp = TradeDecorator.EnhanceGroupToText(city);
		UnselectedTitleLabel.text = Localization.Format("TradeShip.CityEnhance.TopPanel.Unselected.Title", grp);
		SelectedMessageLabel.text = Localization.Format("TradeShip.CityEnhance.TopPanel.Selected.Message", grp);

		this.InitializeSelectable(city);

		selectedMaterial.Subscribe(mep => {
			bool active = (null != mep);
			this.topViewMaterialUnselected.SetActive(!active);
			this.topViewMaterialSelected.SetActive(active);

			if (active) {
				// Before shows the base item and after shows the result item; false hides the
				// container counts here.
				this.UpdateElement(this.beforeElementPosition).Initialize(mep.BaseMstItem, false);
				this.UpdateElement(this.afterElementPosition).Initialize(mep.ResultMstItem, false);
			}
		})
		.AddTo(this);
	}


	void InitializeSelectable(TradeShipCityModel city)
	{
		var grid = this.selectableMaterialElementGrid.transform;
		// Clearing first means a repeated Initialize does not duplicate grid entries.
		Util.DeleteAllChildren(grid);

		city.MstCity.EnhanceProducts.ForEach(ep => {
			this.elementPrefab.InstantiateTo<CityProductEnhanceElement>(grid).Initialize(ep.BaseMstItem, false);
		});
	}

	/// <summary>
	/// Clears the anchor first, so each anchor holds a single preview.
	/// </summary>
	private CityProductEnhanceElement UpdateElement(Transform elementParent)
	{
		Util.DeleteAllChildren(elementParent);
		var instMaterialElement = this.elementPrefab.InstantiateTo<CityProductEnhanceElement>(elementParent);
		return instMaterialElement;
	}
}

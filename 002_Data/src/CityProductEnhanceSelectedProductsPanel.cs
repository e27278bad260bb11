/*
 * Shows the currently chosen material and tool, driven by the two reactive properties that the
 * view shares. The titles are localized with the current city's enhance-group text. The material
 * subscription builds or clears the material preview and enables the tool button only while a
 * material is set. The tool subscription replaces the tool preview with an empty, tool or crystal
 * element according to the selection kind. Both subscriptions fire immediately with the current
 * values and end with this component.
 */
using System;

using UnityEngine;
using UniRx;
using Model;

/// <summary>Shows the Enhance target products.</summary>
public class CityProductEnhanceSelectedProductsPanel : MonoBehaviour
{
	[SerializeField] Prefab elementPrefab;
	[SerializeField] UILabel materialTitleLabel;
	[SerializeField] UILabel materialEmptyLabel;
	[SerializeField] Transform materialElementPosition;
	[SerializeField] UILabel toolTitleLabel;
	[SerializeField] GameObject toolEmptyView;
	[SerializeField] Transform toolElementPosition;
	[SerializeField] UIButton toolButton;
	

	/// <summary>Initializes a selected products panel.</summary>
	/// <param name="selectedMaterial">"Pipeline" for notify the selecting materials.</param>
	/// <param name="selectedTool">"Pipeline" for notify the selecting tool.</param>
	public void Initialize(IReadOnlyReactiveProperty<MstEnhanceProduct> selectedMaterial, IReadOnlyReactiveProperty<CityProductEnhanceView.ToolSelection> selectedTool, int requireUnitCrystalAmount)
	{
		var city = Game.User.TradeShip.CurrentCity;
		var group = TradeDecorator.EnhanceGroupToText(city);
		materialTitleLabel.text = Localization.Format("TradeShip.CityEnhance.SelectedProductsPanel.Material.Title", group);
		toolTitleLabel.text = Localization.Format("TradeShip.CityEnhance.SelectedProductsPanel.Tool.Title", group);

		selectedMaterial.Subscribe(mep => {
			bool active = (null != mep);
			this.materialEmptyLabel.gameObject.SetActive(!active);
			// A tool can only be chosen after a material is selected.
			this.toolButton.isEnabled = active;

			if (active) {
				var element = this.elementPrefab.InstantiateClearTo<CityProductEnhanceElement>(this.materialElementPosition);
				element.Initialize(mep.BaseMstItem, true);
			}
			else {
				// A null material removes the old preview, so a stale material is not left on
				// screen.
				Util.DeleteAllChildren(this.materialElementPosition);
			}
			
		})
		.AddTo(this);

		selectedTool.Subscribe(sel => {
			var active = (sel.kind != CityProductEnhanceView.ToolSelectionKind.None);
			this.toolEmptyView.gameObject.SetActive(!active);

			switch (sel.kind) {
			case CityProductEnhanceView.ToolSelectionKind.None: {
				this.UpdateElement(this.toolElementPosition).InitializeForToolEmpty();
				break;
			}
			case CityProductEnhanceView.ToolSelectionKind.Tool: {
				this.UpdateElement(this.toolElementPosition).Initialize(sel.tool, true);
				break;
			}
			case CityProductEnhanceView.ToolSelectionKind.Crystal: {
				// Shows the per-unit crystal cost given at Initialize, not the total for the
				// chosen amount.
				this.UpdateElement(this.toolElementPosition).InitializeForCrystal(requireUnitCrystalAmount, true);
				break;
			}
			}
		})
		.AddTo(this);
	}


	/// <summary>
	/// Clears the parent before instantiating, so exactly one preview remains under it after each
	/// selection change.
	/// </summary>
	private CityProductEnhanceElement UpdateElement(Transform elementParent)
	{
		Util.DeleteAllChildren(elementParent);
		var instMaterialElement = this.elementPrefab.InstantiateTo<CityProductEnhanceElement>(elementParent);
		return instMaterialElement;
	}
}

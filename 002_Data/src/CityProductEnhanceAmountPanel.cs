/*
 * Lets the user pick how many units to enhance and, when crystal is the chosen tool, shows the
 * total crystal cost for that count. Initialize stores the material and tool properties shared
 * with the view and the per-unit crystal cost. It then subscribes to the amount selector so the
 * cost label and its color follow every change. A merged stream of material and tool changes
 * recomputes the selectable maximum from container stock and moves the selector between two
 * anchors. Initialize must run before isSelectedCrystalTool is read, because selectedTool is only
 * assigned there.
 */
using System;
using UnityEngine;
using UniRx;
using Model;

/// <summary>Method unit amount selector for "Product Enhance" screen.</summary>
public class CityProductEnhanceAmountPanel : MonoBehaviour
{
	[SerializeField] UILabel noticeLabel;
	[SerializeField] SetAmountView setAmountView;
	[SerializeField] GameObject crystalAmountView;
	[SerializeField] UILabel crystalAmountLabel;
	[SerializeField] Transform setAmountPosition;
	[SerializeField] Transform setAmountWithCrystalPosition;


	IReadOnlyReactiveProperty<MstEnhanceProduct> selectedMaterial;
	IReadOnlyReactiveProperty<CityProductEnhanceView.ToolSelection> selectedTool;
	
	/// <summary>
	/// Crystal cost of one unit, assigned by Initialize; while it is 0 the total cost is 0 for any
	/// amount.
	/// </summary>
	int requireUnitCrystalAmount = 0;


	bool isSelectedCrystalTool {
		get { return this.selectedTool.Value.kind == CityProductEnhanceView.ToolSelectionKind.Crystal; }
	}

	/// <summary>Gets the unit amount of adjusted by user of enhance task.</summary>
	public int amount {
		get { return this.setAmountView.NumCount; }
	}

	public bool isEnoughCrystal {
		// Compares the cost of the whole chosen amount with the current balance, e.g. 3 units at
		// 50 each need at least 150 crystals.
		get {  return this.totalRequireCrystal <= Game.User.Crystal;  }
	}

	public int totalRequireCrystal {
		// Example: a NumCount of 4 with a unit cost of 30 gives 120.
		get { return this.setAmountView.NumCount * this.requireUnitCrystalAmount; }
	}
	
	
	/// <summary>Initializes an amount panel.</summary>
	public void Initialize(IReadOnlyReactiveProperty<MstEnhanceProduct> selectedMaterial, IReadOnlyReactiveProperty<CityProductEnhanceView.ToolSelection> selectedTool, int requireUnitCrystalAmount)
	{
		this.selectedMaterial = selectedMaterial;
		this.selectedTool = selectedTool;
		this.requireUnitCrystalAmount = requireUnitCrystalAmount;

		// Stays hidden until the merged subscription below decides from the tool kind.
		this.crystalAmountView.gameObject.SetActive(false);

		var city = Game.User.TradeShip.CurrentCity;
		var group = TradeDecorator.EnhanceGroupToText(city);
		noticeLabel.text = Localization.Format("TradeShip.CityEnhance.AmountPanel.Notice", group);

		// Provisional bounds; UpdateSetAmountLimit resets the selector with a stock-based second
		// argument whenever the material or tool changes.
		setAmountView.Initialize(1, 1, Game.User.Crystal, 1);

		// Redraws the cost on each amount change, in warning red when the balance cannot cover it;
		// AddTo ends the subscription with this component.
		this.setAmountView.NumReactive.Subscribe(_ => {
			this.crystalAmountLabel.text = this.totalRequireCrystal.ToString();
			if (this.isEnoughCrystal) {
				this.crystalAmountLabel.color = Color.black;
			}
			else {
				this.crystalAmountLabel.color = DefaultColor.warningRed;
			}
		}).AddTo(this);

		// AsUnitObservable drops the values so both sources can drive one handler, which also runs
		// at once with the current values, since a ReactiveProperty emits its value on subscribe.
		var observers = 
			selectedMaterial.AsUnitObservable()
			.Merge(
			selectedTool.AsUnitObservable());
		
		observers.Subscribe(_ => {
			this.UpdateSetAmountLimit();

			this.crystalAmountView.gameObject.SetActive(this.isSelectedCrystalTool);
			if (this.isSelectedCrystalTool) {
				// The crystal cost view is shown, so the selector moves to the anchor that leaves
				// room for it.
				Util.Reparent(this.setAmountWithCrystalPosition, this.setAmountView.transform);
			} else {
				Util.Reparent(this.setAmountPosition, this.setAmountView.transform);
			}
		}).AddTo(this);
	}
	
	
	/// <summary>
	/// Caps the amount by stock: the material count, further limited by the tool count when a
	/// physical tool is chosen. Example: 5 materials and 2 tools give a max of 2; with no material
	/// the max is 0.
	/// </summary>
	void UpdateSetAmountLimit()
	{			
		int max = 0;
		
		int containerCount = 0;
		if (null != this.selectedMaterial.Value) {
			containerCount = Game.User.TradeShip.CountInContainer(this.selectedMaterial.Value.BaseMstItem);
		}
		
		int toolCount;
		if (this.selectedTool.Value.IsTool) {
			toolCount = Game.User.TradeShip.CountInContainer(this.selectedTool.Value.tool.UseMstItem);
			max = Mathf.Min(containerCount, toolCount);
		}
		else {
			max = containerCount;
		}
		
		setAmountView.Reset(1, max, Game.User.Crystal, 1);
	}
}

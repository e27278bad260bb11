/*
 * Controls the screen for enhancing a product in a city. Initialize sets the labels and the
 * per-unit crystal cost from the city's enhance group, creates the material and tool reactive
 * properties, and hands them to the child panels, which subscribe and redraw themselves. Selecting
 * a material resets the tool to none. The enhance button opens a confirm window. On OK, it sends
 * the enhance request, then charges crystals, shows the result and reports the success count for
 * achievements.
 */
using System;
using UnityEngine;
using UniRx;
using UniLinq;
using Model;

/// <summary>Represents a Product Enhance screen.</summary>
public class CityProductEnhanceView : NavigationUI
{
	[SerializeField] UILabel titleLabel;
	[SerializeField] CityProductEnhanceTopPanel topPanel;
	[SerializeField] CityProductEnhanceSelectedProductsPanel selectedProductsPanel;
	[SerializeField] CityProductEnhanceAmountPanel amountPanel;
	[SerializeField] CityProductEnhanceFriendshipPanel friendshipPanel;
	[SerializeField] UIButton enhanceButton;
	[SerializeField] UILabel enhanceButtonLabel;

	/// <summary>
	/// Shared selection state that the child panels read; the selection windows' callbacks write to
	/// it.
	/// </summary>
	ReactiveProperty<MstEnhanceProduct> selectedMaterial;
	ReactiveProperty<ToolSelection> selectedTool;

	TradeShipCityModel city;
	/// <summary>
	/// Assigned by ApplyLabels and passed by value to the panels, so it must be set before they are
	/// initialized.
	/// </summary>
	int requireUnitCrystalAmount = 0;


	/// <summary>Defines the kind of selected tool in the view.</summary>
	public enum ToolSelectionKind
	{
		None,
		Tool,
		Crystal,
	}

	/// <summary>Contains data of selected tool in the view.</summary>
	public struct ToolSelection
	{
		/// <summary>
		/// The default struct has kind None and a null tool, which is the "no tool" state used by
		/// new ToolSelection().
		/// </summary>
		public ToolSelectionKind kind;
		public MstEnhanceTool tool;

		/// <summary>
		/// Used for None or Crystal; the tool stays null.
		/// </summary>
		public ToolSelection(ToolSelectionKind kind)
		{
			this.kind = kind;
			this.tool = null;
		}

		public ToolSelection(MstEnhanceTool tool)
		{
			this.tool = tool;
			this.kind = ToolSelectionKind.Tool;
		}

		public bool IsTool {
			get { return kind == ToolSelectionKind.Tool; }
		}

		/// <summary>
		/// Null for None and Crystal, so the enhance request then carries no tool id.
		/// </summary>
		public int? toolId {
			get {
				int? id = null;
				if (null != this.tool) {
					id = this.tool.Id;
				}
				return id;
			}
		}

		/// <summary>Gets a success rate of the tool.</summary>
		public int Percentage {
			// A tool gives its own bonus, crystal a fixed 100 (the success widget shows 100 or
			// more as perfect), and none gives 0.
			get {
				switch (kind) {
				case ToolSelectionKind.Tool:
					return tool.BonusSuccessProbability;
				case ToolSelectionKind.Crystal:
					return 100;
				default:
				case ToolSelectionKind.None:
					return 0;
				}
			}
		}
	}

	/// <summary>Appears a Product Enhance view.</summary>
	/// <param name="city">Destination City.</param>
	public void Initialize(TradeShipCityModel city)
	{
		this.city = city;

		// Runs first so that requireUnitCrystalAmount is known when it is copied into the panels
		// below.
		this.ApplyLabels();

		this.selectedMaterial = new ReactiveProperty<MstEnhanceProduct>();
		this.selectedTool = new ReactiveProperty<ToolSelection>();

		this.ObserveSelectedMaterial();
		this.ObserveSelectedTool();

		this.topPanel.Initialize(city, selectedMaterial);
		this.selectedProductsPanel.Initialize(selectedMaterial, selectedTool, requireUnitCrystalAmount);
		this.amountPanel.Initialize(selectedMaterial, selectedTool, requireUnitCrystalAmount);
		this.friendshipPanel.Initialize(city);

		// Sets the starting state of no material and no tool once every panel has subscribed.
		this.selectedMaterial.Value = null;
		this.selectedTool.Value = new ToolSelection();
	}


	void ApplyLabels()
	{
		// Only Process and Advance are supported; any other group throws and aborts Initialize.
		switch (this.city.MstCity.EnhanceGroup) {
		case CityEnhanceGroup.Process: {
			var category = TradeDecorator.EnhanceCategoryToText(this.city.MstCity.EnhanceCategory);
			this.titleLabel.text = Localization.Format("TradeShip.CityEnhance.Title", category);
			// The unit crystal cost comes from the master settings for the city's group.
			this.requireUnitCrystalAmount = Game.Mst.TradeSetting.EnhanceProcessCrystalAmount;
			break;
		}
		case CityEnhanceGroup.Advance:
			this.titleLabel.text = Localization.Get("TradeShip.CityEnhance.Group.Field.Advance");
			this.requireUnitCrystalAmount = Game.Mst.TradeSetting.EnhanceAdvanceCrystalAmount;
			break;
		default:
			throw new NotSupportedException(this.city.MstCity.EnhanceGroup.ToString());
		}

		var group = TradeDecorator.EnhanceGroupToText(city);
		enhanceButtonLabel.text = Localization.Format("TradeShip.CityEnhance.Button.Title", group);
	}

	///<remarks>When selected material is updated, Tool selection state should reset.</remarks>
	void ObserveSelectedMaterial()
	{
		// Writing selectedTool here also notifies the panels' tool subscribers, so the amount
		// limit and the tool preview are recomputed for the new material.
		this.selectedMaterial.Subscribe(mep => {
				bool active = (null != mep);
				this.enhanceButton.isEnabled = active;
				this.selectedTool.Value = new ToolSelection();
			}).AddTo(this);
	}

	void ObserveSelectedTool()
	{
		this.selectedTool.Subscribe(sel => {
		}).AddTo(this);
	}


	/// <summary>Call when User choices the material selection.</summary>
	public void OnMaterialSelectButton()
	{
		// With nothing enhanceable, a captain-avatar balloon explains why instead of opening the
		// selection window.
		if (!this.city.HasAnyEnhancableProduct) {
			var group = TradeDecorator.EnhanceGroupToText(this.city);
			var model = Game.User.TradeShip.CaptainAvatar;
			var descriptions = Localization.Format("TradeShip.CityEnhance.NoMaterialsInContainer", group);
			var window = AvatarConfirmWindow.GenerateOK(descriptions, model);
			window.IsBalloon = true;
		}
		else {
			var window = SingletonBehaviour<UIManager>.Instance.PresentUI<CityProductEnhanceMaterialSelectWindow>();
			window.Initialize(this.city.MstCity.EnhanceProducts,
				(matelial) => {
					this.selectedMaterial.Value = matelial;
				});
		}
	}

	/// <summary>Call when User choices the tool selection.</summary>
	public void OnToolSelectButton()
	{
		var window = SingletonBehaviour<UIManager>.Instance.PresentUI<CityProductEnhanceToolSelectWindow>();
		// Passes the unit crystal cost so the window can price the crystal option.
		window.Initialize(this.selectedMaterial.Value, this.requireUnitCrystalAmount, (selected) => {
			this.selectedTool.Value = selected;
		});
	}

	/// <summary>Call when User taps the enhance button.</summary>
	public void OnEnhanceButton()
	{
		var isSelectedCrystalTool = (this.selectedTool.Value.kind == ToolSelectionKind.Crystal);
		// Only the crystal tool charges crystals: amount times unit cost, e.g. 3 units at 50 each
		// give 150; otherwise 0.
		var crystalAmount = (isSelectedCrystalTool) ? this.amountPanel.totalRequireCrystal : 0;
		var request = new CrystalRequest(Game.User, crystalAmount);

		var window = SingletonBehaviour<UIManager>.Instance.PresentUI<CityProductEnhanceConfirmWindow>();
		window.Initialize(this.selectedMaterial.Value, this.selectedTool.Value, friendshipPanel.bonusRate, this.amountPanel.amount, request);
		window.onOK = _ => {
			// The selection and amount are read when OK is pressed, not when the window opened.
			var promise = TradeManager.CityController.Enhance(this.selectedMaterial.Value.Id, this.selectedTool.Value.toolId, isSelectedCrystalTool, this.amountPanel.amount);
			// The Done handlers run in order: execute the crystal charge, show the result, then
			// report achievements.
			promise
				.Done(result => request.Execute())
				.Done(result => ShowResult(result))
				.Done(result => {
					// Counts the successful attempts, e.g. results [true, false, true] give 2.
					int achieveCount = result.SuccessResults.Where(flag => flag).Count();
					IngameController.Instance.Achieve(MstAchievement.Categories.TradeEnhanceSuccess, achieveCount);
				})
				.AddTo(this);
		};
	}

	/// <summary>Call when 'EnhanceController.Enhance()' is completed successfully.</summary>
	void ShowResult(TradeEnhanceResultModel result)
	{
		// When the result window closes, the navigation goes back to the city page.
		var win = SingletonBehaviour<UIManager>.Instance.PresentUI<CityProductEnhanceResultWindow>();
		win.Initialize(this.selectedMaterial.Value, result, Game.User.TradeShip.CaptainAvatar);
		win.OnDisappeared = () => {
			// Go to top of "One City Page".
			navigation.Back(true);
		};
	}
}

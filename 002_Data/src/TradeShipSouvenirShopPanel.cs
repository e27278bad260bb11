/*
 * Lists the souvenirs of one category, lets the user select one, and runs the crystal purchase. A
 * single reactive selection, currentSelect, is shared by every tile, the active detail widget and
 * the confirmation window. InitializeCostume or InitializeDecoration turns on its widget and binds
 * the purchase button to that widget before the list is built. Separately, costume tiles can open
 * a colour picker with a mannequin preview. OnPurchase confirms the price, sends the request, then
 * refreshes the widgets, waits for the butler popup and launches an icon toward the inventory.
 */
using System.Collections.Generic;
using UniLinq;
using UniRx;
using UniPromise;
using System;
using UnityEngine;
using Model;

public class TradeShipSouvenirShopPanel : BaseUI
{
	TradeShipCityModel city;
	List<MstCitySouvenir> souvenir;
	[SerializeField] TradeShipSouvenirShopCostumeWidget costumeWidget;
	[SerializeField] TradeShipSouvenirShopDecorationWidget decoWidget;
	[SerializeField] UIButton purchaseButton;
	[SerializeField] UIMultiColumnRollScrollView scrollVew;
	[SerializeField] Prefab elementPrefab;
	[SerializeField] ApparelPressDetector pressDetector;

	private ReactiveProperty<MstCitySouvenir> currentSelect = new ReactiveProperty<MstCitySouvenir>();
	private CostumeColorPicker colorPicker;
	private TradeShipSouvenirShopElement currentElement;
	private TradeShipSouvenirShopElement selectedElement;
	private MstCostumeColor currentColor;

	/// <summary>
	/// How many units a purchase covers: 0 with nothing selected, the decoration widget's count for
	/// decorations, otherwise 1.
	/// </summary>
	int PurchaseAmount
	{
		get {
			if (currentSelect.Value == null) {
				return 0;
			}
			return currentSelect.Value.IsDecorationFacility ? decoWidget.Amount : 1;
		}
	}

	void Initialize(TradeShipCityModel city, List<MstCitySouvenir> souvenir)
	{
		this.city = city;
		this.souvenir = souvenir;

		scrollVew.Initialize<TradeShipSouvenirShopElement>(souvenir.Count, elementPrefab.gameObject, 15, InitializeElement);

		// A press outside the tiles clears every selection reference and closes any open colour
		// picker.
		pressDetector.onPressed = (a, b) => {
			currentElement = null;
			selectedElement = null;
			currentSelect.Value = null;
			CloseColorPicker();
		};
	}

	/// <summary>
	/// The widget has to subscribe to currentSelect before the list is built, so the purchase
	/// button state follows the widget from the start.
	/// </summary>
	public void InitializeCostume(TradeShipCityModel city, List<MstCitySouvenir> souvenir)
	{
		costumeWidget.gameObject.SetActive(true);
		costumeWidget.Initialize(currentSelect);
		costumeWidget.AvailablePurchase.Subscribe(isAvailablePurchase => {
			purchaseButton.isEnabled = isAvailablePurchase;
		})
					 .AddTo(this);

		Initialize(city, souvenir);
	}

	public void InitializeDecoration(TradeShipCityModel city, List<MstCitySouvenir> souvenir)
	{
		decoWidget.gameObject.SetActive(true);
		decoWidget.Initialize(currentSelect);
		decoWidget.AvailablePurchase.Subscribe(isAvailablePurchase => {
			purchaseButton.isEnabled = isAvailablePurchase;
		})
					 .AddTo(this);

		Initialize(city, souvenir);
	}

	void InitializeElement(int index, TradeShipSouvenirShopElement element)
	{
		element.Initialize(city, souvenir[index], currentSelect, OnElementSelected, OnOpenColorPicker);
	}

	void  OnElementSelected(TradeShipSouvenirShopElement element, bool isSelected)
	{
		if (isSelected) {
			selectedElement = element;
			currentSelect.Value = element.MstCitySouvenir;
		} else {
			selectedElement = null;
			currentSelect.Value = null;
		}
	}

	/// <summary>
	/// Toggles the picker: a second request from the same tile closes it, and a different tile
	/// replaces it.
	/// </summary>
	void OnOpenColorPicker(TradeShipSouvenirShopElement element)
	{
		if (currentElement != element) {
			currentElement = element;
			OpenColorPicker(element);
		} else {
			currentElement = null;
			CloseColorPicker();
		}
	}

	void OpenColorPicker(TradeShipSouvenirShopElement element)
	{
		if (element.MstCitySouvenir.IsDecorationFacility) {
			return;
		}

		MstCostume mstCostume = MstCostume.FindByPatternID(element.MstCitySouvenir.ProductId);
		CostumeItemCollection itemCollection = Game.User.Costumes;
		CostumeItemModel item = itemCollection.FindByMstCostume(mstCostume);

		// Closes the previous picker before a new one is generated, so at most one is open at a
		// time.
		if (colorPicker != null) {
			colorPicker.Close();
		}

		colorPicker = SingletonBehaviour<UIManager>.Instance.GenerateUI<CostumeColorPicker>();
		colorPicker.Initialize(item, scrollVew.panel, element.transform);
		colorPicker.offset = new UnityEngine.Vector2(0, 60f);

		// Choosing the colour that is already previewed again closes the mannequin and clears the
		// choice. Any other colour previews that costume in that colour.
		colorPicker.OnColorSelected = (MstCostume costume, MstCostumeColor color) => {
			if(color == currentColor) {
				colorPicker.CloseMannequinPanel();
				colorPicker.ResetSelectColor();
				currentColor = null;
				return;
			}
			colorPicker.OpenMannequinPanel(costume, color);

			currentColor = color;
		};

		colorPicker.ResetSelectColor();
		colorPicker.Open();
	}

	void CloseColorPicker()
	{
		if (colorPicker != null) {
			colorPicker.Close();
			currentColor = null;
		}
	}

	CommonIconCrystalRequestConfirmWindow GeneratePurchaseConfirmWindow(int amount)
	{
		CommonIconCrystalRequestConfirmWindow confirmWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<CommonIconCrystalRequestConfirmWindow>();
		// The total charge is the amount times the unit price, for example 3 × 30 = 90 crystals.
		// After a crystal charge, currentSelect is re-sent unchanged so the widgets redraw their
		// owned-crystal lines.
		CrystalRequest crystalRequest = new CrystalRequest(Game.User, amount * currentSelect.Value.CrystalAmount);
		crystalRequest.OnChargeObservable.Subscribe(_=>
			currentSelect.SetValueAndForceNotify(currentSelect.Value)
			);
		string headerMessage = Localization.Get("Shop.UseDiamondWindow.Message");

		if (currentSelect.Value.IsCostumePattern) {
			MstCostume mstCostume = MstCostume.FindByPatternID(currentSelect.Value.ProductId);
			string footer = null;
			var recipe = MstItemRecipe.FindByMstCostumeId(mstCostume.Id);
			// For costumes, a warning footer is added when the user's avatars fail the recipe's
			// skill check. The purchase is still allowed.
			if (!recipe.isSkillOk(Game.User.Avatars.ToList())) {
				footer = Localization.Get("Shop.UseDiamondWindow.SkillPoor.Message");
			}
			confirmWindow.Initialize(crystalRequest, currentSelect.Value.ImagePath, headerMessage, footer);
			confirmWindow.SetCostumePatternBgIcon(CostumeItemModel.ExtractGenderIconPath(mstCostume.ThumbnailPath()));
		} else {
			confirmWindow.Initialize(crystalRequest, currentSelect.Value.ImagePath, headerMessage, null);
			confirmWindow.SetItemAmountLabel(amount);
		}

		return confirmWindow;
	}

	public void OnPurchase()
	{
		if (currentSelect.Value == null) {
			return;
		}
		// The amount is captured before the dialog opens, so the request and the homing icon use
		// the count that was confirmed.
		int amount = PurchaseAmount;
		var confirmWindow = GeneratePurchaseConfirmWindow(amount);
		confirmWindow.onOK = w => {
			// After success, re-sending the selection makes the widgets recompute, so an owned
			// costume disables the button. Then waits for the butler popup to be dismissed before
			// the sold-out badge, the crystal request and the homing icon follow.
			TradeManager.CityController.PurchaseSouvenir(currentSelect.Value.Id, amount)
				.WithLock(UIManager.LockType.Transparent)
				.Done(_ => currentSelect.SetValueAndForceNotify(currentSelect.Value))
				.Then(_ => ShowButlerMessage())
				.Done(_ => {
					if (selectedElement != null) {
						selectedElement.ShowSoldOutLabel();
					}
				})
				.Done(_ => confirmWindow.CrystalRequest.Execute())
				.Done(_ => CreateHomingIcon(amount));
		};
	}

	/// <summary>
	/// Returns a promise that resolves only when the popup's close callback fires, which lets
	/// OnPurchase wait on the user.
	/// </summary>
	Promise<Unit> ShowButlerMessage()
	{
		var deffered = new Deferred<Unit>();

		ButlerMessagePopup.Generate(Localization.Get("TradeShip.SouvenirShop.Butler.Message"), () => deffered.Resolve(Unit.Default), Localization.Get("TradeShip.SouvenirShop.Butler.Message.SubText"));

		return deffered;
	}

	void CreateHomingIcon(int amount)
	{
		// Falls back to the panel's own position when no tile is selected.
		var sourcePostion = selectedElement != null ? selectedElement.transform.position : transform.position;
		HomingIcon homingIcon;
		if (currentSelect.Value.IsCostumePattern) {
			homingIcon = SingletonBehaviour<IconLauncher>.Instance.CreateHomingApparelIcon(sourcePostion, currentSelect.Value.CostumePattern, amount);
		} else {
			homingIcon = SingletonBehaviour<IconLauncher>.Instance.CreateHomingDecorationIcon(sourcePostion, currentSelect.Value.ImagePath, amount);
		}
		homingIcon.FacilityPanel.depth = 580;
	}

	/// <summary>
	/// The picker is generated through the UI manager rather than under this panel, so it is closed
	/// explicitly here.
	/// </summary>
	protected override void WillDisappear()
	{
		base.WillDisappear();
		CloseColorPicker();
	}
}

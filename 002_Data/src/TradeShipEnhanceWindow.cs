/*
 * Confirms an upgrade for one category of the trade ship. It shows the next upgrade's value, fills
 * the material views, and enables the enhance button only while the ship is home. OnEnhance
 * branches on whether the materials are enough. If they are, a yes/no confirmation leads to
 * Upgrade; if not, a shortage dialog offers UpgradeWithCrystal. Both paths end in OnSuccess, which
 * closes this window and then invokes onUpgraded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
 using UniPromise;

public class TradeShipEnhanceWindow : WindowUI
{
	[SerializeField]
	private UILabel messageLabel;

	[SerializeField]
	private List<TradeShipEnhanceMaterialView> materialViews;
	[SerializeField]
	private UIGrid materialGrid;

	[SerializeField]
	private UILabel lockLabel;
	[SerializeField]
	private UIButton enhanceButton;

	private TradeShipModel tradeShip;
	private UpgradeCategory category;
	private Model.MstTradeShipUpgrade nextUpgrade;
	private Action onUpgraded;

	public void Initialize(TradeShipModel tradeShip, UpgradeCategory category, Action onUpgraded)
	{
		this.tradeShip = tradeShip;
		this.category = category;
		this.onUpgraded = onUpgraded;

		// nextUpgrade is dereferenced by UpdateLabels, UpdateMaterialViews and the enhance paths,
		// so a category without a next upgrade is rejected up front.
		if (!tradeShip.IsExistNextUpgrade(category))
		{
			throw new Exception("このViewはカンストに対応しない");
		}

		nextUpgrade = tradeShip.NextMstTradeShipUpgrade(category);

		// Labels and views are filled before Reposition so the grid lays out only the views that
		// were activated.
		UpdateLabels();
		UpdateMaterialViews();
		materialGrid.Reposition();

		// The value emitted by the stream is ignored and the ship's IsHome is read again on each
		// emission; while voyaging, the lock label shows and enhancing is disabled.
		TradeManager.ShipController.ReactiveIsVoyaging
			.Subscribe(_ =>
			{
				var isHome = tradeShip.IsHome;
				lockLabel.gameObject.SetActive(!isHome);
				enhanceButton.isEnabled = isHome;
			}).AddTo(this);
	}

	/// <summary>
	/// ラベルの表示を更新する
	/// </summary>
	private void UpdateLabels()
	{
		string value;
		// Fuel and velocity amounts are cast to int and formatted by the decorator; every other
		// category prints the raw amount.
		if (category == UpgradeCategory.Fuel)
		{
			value = TradeDecorator.StatusFuel((int)nextUpgrade.Amount);
		}
		else if (category == UpgradeCategory.Velocity)
		{
			value = TradeDecorator.StatusVelocityLabel((int)nextUpgrade.Amount);
		}
		else
		{
			value = nextUpgrade.Amount.ToString();
		}

		var categoryText = TradeDecorator.UpgradeCategoryToText(category);

		messageLabel.text = Localization.Format(
			"TradeShipEnhanceWindow.MessageLabel",
			categoryText,
			value);
	}

	/// <summary>
	/// 素材のView表示を更新する
	/// </summary>
	private void UpdateMaterialViews()
	{
		// Every pooled view is hidden first, so slots beyond the material count stay hidden; the
		// serialized list needs at least as many views as there are materials.
		materialViews.ForEach(view => view.gameObject.SetActive(false));

		var i = 0;
		foreach (var item in nextUpgrade.GenerateMaterialItems())
		{
			var userItem = Game.User.Items.FindByMstID(item.Key.Id);

			materialViews[i].Initialize(userItem, item.Value);
			materialViews[i].gameObject.SetActive(true);
			i++;
		}
	}

	public void OnEnhance()
	{
		if (tradeShip.IsEnoughMaterialForUpgrade(category))
		{
			EnhanceOnEnough();
		}
		else
		{
			EnhanceOnNotEnough();
		}
	}


	private void EnhanceOnNotEnough()
	{
		// Each short item maps to its full required amount, not to the missing difference; owning
		// 3 of 5 adds the entry with 5.
		var shortageItems = new Dictionary<ItemModel, int>();
		foreach (var item in nextUpgrade.GenerateMaterialItems())
		{
			var itemModel = Game.User.Items.FindByMstID(item.Key.Id);

			if (itemModel.amount < item.Value)
			{
				shortageItems.Add(itemModel, item.Value);
			}
		}

		var window = ShortageItemDialog.Generate(
			Localization.Get("ShortageItemDialog.Notice"),
			Localization.Get("TradeShipEnhanceWindow.ShortageItemDialog.OK"),
			Localization.Get("TradeShipEnhanceWindow.ShortageItemDialog.Cancel"),
			shortageItems);

		// The callback runs when the dialog's crystal option is used; the crystals are applied
		// only after the server upgrade succeeds.
		window.onUseCrystal = applyMethod =>
		{
			TradeManager.ShipController.UpgradeWithCrystal(category)
				.Done(
					_ =>
					{
						applyMethod(window.NeedCrystalAmount, Vector3.zero);
						// The dialog navigation goes back before OnSuccess closes this window.
						navigation.Back(true);
						OnSuccess();
					})
				.AddTo(this);
		};
	}

	private void EnhanceOnEnough()
	{
		var message = Localization.Format("TradeShipEnhanceWindow.Enhance", TradeDecorator.UpgradeCategoryToText(category));

		var window = ConfirmWindow.GenerateYesNo(message);
		window.onOK = w =>
		{
			// Only this path wraps the request with WithLock.
			TradeManager.ShipController.Upgrade(category).WithLock()
				.Done(
					_ =>
					{
						OnSuccess();
					})
				.AddTo(this);
		};
	}

	private void OnSuccess()
	{
		Close();
		onUpgraded();
	}
}

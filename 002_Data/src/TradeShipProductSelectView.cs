/*
 * Lets the player choose which products go into the trade ship's containers by moving copies
 * between the user inventory view and the staging list view with an amount control. Both views
 * report a tapped product through OnSelectElement, which stores it in currentSelect and sets the
 * amount control's ranges. Each amount change then runs OnSetAmount, which moves one container and
 * refreshes the labels and the decide button. Initialize must run first, because it builds both
 * lists that every count here reads. OnUpdateContainer asks for payment when money-bought
 * containers are staged, then sends the additions and removals and navigates back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using UniLinq;
using UniRx;

public class TradeShipProductSelectView : NavigationUI {
	[SerializeField]
	TradeShipUserInventoryView userInventyView;

	[SerializeField]
	TradeShipStagingContainerListView stagingContainerListView;

	[SerializeField]
	SetAmountView setAmountView;

	[SerializeField]
	SpriteIcon amountItemIcon;

	[SerializeField]
	UILabel containerCountLabel;

	[SerializeField]
	UILabel emptyContainerCountLabel;

	[SerializeField]
	UILabel haveMoneyLabel;

	[SerializeField]
	UILabel enoughMoneyLabel;

	[SerializeField]
	UIButton decideButton;

	/// <summary>
	/// Occupied slots are the staged selection, plus locked product containers (the staging list
	/// only takes unlocked ones), plus avatar containers. Example: 3 staged, 1 locked, 2 avatar
	/// gives 6.
	/// </summary>
	int NowContainerCount {
		get {
			return this.stagingContainerListView.SelectProductContainers.Count
				+ Game.User.TradeShip.ProductContainers.Where(c => c.Locked).Count()
				+ Game.User.TradeShip.AvatarContainers.Count;
		}
	}
		

	/// <summary>
	/// Example: two staged money-bought containers priced 100 and 250 give 350. Containers taken
	/// from owned stock add nothing.
	/// </summary>
	int RequiredMoney {
		get {
			return stagingContainerListView.SelectProductContainers.Where(c => c.IsBoughtMoney).Sum(c => c.ShopPrice);
		}
	}

	/// <summary>
	/// Stays null until a list element is selected, and onWillPlusNum reads it without a null
	/// check.
	/// </summary>
	TradeShipStagingProductContainerModel currentSelect;
	Action closeView;

	public void Initialize (Action closeView) {
		this.closeView = closeView;

		this.userInventyView.Initialize(OnSelectElement);
		this.stagingContainerListView.Initialize(OnSelectElement);

		this.SetContainerStatusLabel();
		this.SetMoneyLabel();
		this.UpdateDecideButton();

		// The amount control starts with zero ranges, so it can do nothing until a product is
		// selected.
		this.setAmountView.Initialize(0, 0, 0, 0);
		// Refuses to increase the amount of kiosk-disposable products and shows a message instead.
		this.setAmountView.onWillPlusNum = (int num) => {
			if (currentSelect.IsKioskDisposable) {
				TradeConfirm.GenerateOK(Localization.Get("TradeShip.Message.SpecialItemInContainer"), AnimationRequest.Avatar.Tired());
				return false;
			}
			return true;
		};	
	}

	void SetContainerStatusLabel () {
		this.containerCountLabel.text = stagingContainerListView.SelectProductContainers.Count.ToString();
		this.emptyContainerCountLabel.text = (Game.User.TradeShip.ContainerCapacity - this.NowContainerCount).ToString();
	}

	void SetMoneyLabel () {
		this.haveMoneyLabel.text = Game.User.Money.ToString();
		this.enoughMoneyLabel.text = this.RequiredMoney.ToString();
	}

	void UpdateDecideButton () {
		// The player can only confirm once the staged selection differs from the original
		// containers.
		this.decideButton.isEnabled = this.stagingContainerListView.HasDifferences;
	}

	void UpdateContainer () {
		var originalContainers = stagingContainerListView.OriginalContainers;
		var selectedContainers = stagingContainerListView.SelectProductContainers;
		
		// New containers become additions. Originals whose Id no longer appears in the selection
		// become removals. Re-added originals keep their Id, so they are not sent as removals.
		var add = selectedContainers.Where(c => c.IsNew).ToList();
		var remove = 
			originalContainers.Where(c => 
				!selectedContainers.Exists(sc => 
					sc.Id == c.Id))
				.ToList();

		// The view closes and navigates back only when the edit completes. AddTo(this) ties the
		// subscription to this component's lifetime.
		TradeManager.ShipContainerController.EditProductContainers(add, remove).Done(tradeShip => {
			if (closeView != null) {
				closeView();
			}
			navigation.Back();
		}).AddTo(this);
	}

	void OnSelectElement(TradeShipStagingProductContainerModel selectStatingContainer) {
		this.currentSelect = selectStatingContainer;

		amountItemIcon.Load(selectStatingContainer.ImagePath);
		userInventyView.SetCurrentSelect(currentSelect);

		// Staged copies are counted in two groups: those taken from owned stock and those bought
		// with money.
		var fromStagingNotBoough	= stagingContainerListView.Count(currentSelect, false);
		var fromStagingBoough		= stagingContainerListView.Count(currentSelect, true);
		var fromStaging = fromStagingNotBoough + fromStagingBoough;
		// Owned copies equal those still in the inventory plus the staged ones that were not
		// bought.
		var fromUserParent = userInventyView.Count(currentSelect) + fromStagingNotBoough;
		// The upper bound is the free slots plus the copies already staged. Example: capacity 10,
		// 7 occupied and 2 staged give 5. With 1 in inventory and 2 owned staged, fromUserParent
		// is 3, so a non-decoration product is capped to 3.
		var fromUser = Game.User.TradeShip.ContainerCapacity - NowContainerCount + fromStaging;
		if (selectStatingContainer.Category != Model.MstCityProduct.Category.DecorationFacility 
		    && fromUser > fromUserParent) {
			fromUser = fromUserParent;
		}

		setAmountView.Initialize(0, fromUser, fromUserParent, fromStaging, () => this.OnSetAmount());
	}

	/// <summary>
	/// Each call moves at most one container, taking the staged count one step toward NumCount.
	/// </summary>
	void OnSetAmount () {
		var fromStagingNotBoough	= stagingContainerListView.Count(currentSelect, false);
		var fromStagingBoough		= stagingContainerListView.Count(currentSelect, true);
		var fromStaging = fromStagingNotBoough + fromStagingBoough;
		var fromUser = userInventyView.Count(currentSelect) + fromStagingNotBoough;

		// When the amount goes above what the player owns, a money-bought container is added.
		// Otherwise one copy moves out of the inventory into staging.
		if(setAmountView.NumCount > fromStaging) {
			if(setAmountView.NumCount > fromUser) {
				stagingContainerListView.Add(currentSelect, true);
			} else {
				userInventyView.Remove(currentSelect);
				stagingContainerListView.Add(currentSelect);
			}
		} else if (setAmountView.NumCount < fromStaging) {
			// Example: owned 3, staged 4, amount drops to 3. Because 3 >= 3, only the staged
			// container is removed. A drop to 2 would also return one copy to the inventory.
			if(setAmountView.NumCount >= fromUser) {
				stagingContainerListView.Remove(currentSelect);
			} else {
				userInventyView.Add(currentSelect);
				stagingContainerListView.Remove(currentSelect);
			}
		}

		SetContainerStatusLabel();
		SetMoneyLabel();
		UpdateDecideButton();
	}

	public void OnUpdateContainer() {
		if(this.RequiredMoney > 0) {
			if(Game.User.IsEnoughMoney(this.RequiredMoney)) {
				AvatarConfirmWindow dialog = TradeConfirm.GenerateOKCancel(Localization.Format("TradeShip.Message.ItemNotEnough", RequiredMoney), AnimationRequest.Avatar.Idle());
				dialog.onOK = (confirm) => {
					// Money is deducted locally before UpdateContainer sends the edit.
					Game.User.Money -= RequiredMoney;
					SingletonBehaviour<IconLauncher>.Instance.CreateFallMoneyIcon(Vector3.zero, -RequiredMoney);
					UpdateContainer();
				};
			} else {
				TradeConfirm.GenerateOK(Localization.Get("TradeShip.Message.MoneyNotEnough"), AnimationRequest.Avatar.Tired());
			}
		} else {
			UpdateContainer();
		}
	}
}

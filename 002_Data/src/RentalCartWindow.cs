/*
 * Shows a window of three rental courses for a shopping cart and carries out the rental the user
 * picks. Each button gets a RentalCartCourse for its index, and while the cart is free only the
 * free course stays enabled. A tap either starts a free rental at once or first asks the user to
 * confirm spending crystals. OnRentalSuccess runs when the rental request completes.
 */
using System;
using UnityEngine;
using UniRx;

public class RentalCartWindow : WindowUI {
	[SerializeField]
	private Prefab itemPrefab;
	[SerializeField]
	private UIGrid grid;

	/// <summary>
	/// Each course indexes into the master settings, so master data needs at least this many
	/// settings.
	/// </summary>
	private readonly int ItemCount = 3;
	private ShoppingCartModel shoppingCartModel;

	public Action OnRentalSuccess;

	public void Initialize(ShoppingCartModel model) {
		shoppingCartModel = model;

		GenerateButtonItem();
		LockButtons();

		grid.Reposition();
	}

	private RentalCartButton[] GenerateButtonItem() {
		var items = new RentalCartButton[ItemCount];
		var mst = Game.Mst.ShoppingCart;
		for (int i=0; i<items.Length; ++i) {
			var button = Util.InstantiateTo<RentalCartButton>(grid.gameObject, itemPrefab);
			button.onTap = OnRentalButtonTap;

			// The loop index doubles as the course index, so buttons appear from cheapest to most
			// expensive.
			var rentalCourse = new RentalCartCourse(shoppingCartModel, mst, i);
			button.Initialize(rentalCourse);
			if (shoppingCartModel.IsFreeCart && !rentalCourse.IsFreeCource) {
				button.IsEnabled = false;
			} else {
				button.IsEnabled = true;
				lockButtons.Add(button.GetComponent<UIButton>());
			}
			items[i] = button;
		}

		return items;
	}

	private void OnRentalButtonTap(RentalCartCourse rentalCourse) {
		if (shoppingCartModel.IsFreeCart) {
			shoppingCartModel.FreeRental(rentalCourse)
				.WithLock(UIManager.LockType.Normal)
				.Done(_ => {
					OnRentalSuccess();
				});
			// The window closes right away and does not wait for the free rental; OnRentalSuccess
			// is still called later from Done.
			Close();
		} else {
			var price = rentalCourse.Price;
			var window = UseDiamondWindow.GenerateYesNo(Localization.Get("RentalCartWindow.UseDiamondWindow.Message"), price);
			window.onUseCrystal = (applyMethod) => {
				// If the window was destroyed while the confirm dialog was open, the rental is
				// skipped, but Close still runs.
				if (!AlreadyDestroyed()) {
					if (applyMethod != null) {
						applyMethod(price, Vector3.zero);
					}
					shoppingCartModel.Rental(rentalCourse)
						.WithLock(UIManager.LockType.Transparent)
						.Done(_ => {
							OnRentalSuccess();
						});
				}
				Close();
			};
		}
	}
}

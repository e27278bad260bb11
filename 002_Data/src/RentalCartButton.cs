/*
 * Builds rental-cart courses from master cart settings and shows each one as a tappable button.
 * RentalCartCourse sorts the master settings by price and takes the one at its index, so index 0
 * is the cheapest course. When the cart model reports a free cart, that first course is priced 0
 * and gets a span from MstShoppingCart constants. RentalCartButton copies the course's span and
 * price text into its labels and passes the course back through onTap.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Model;

public class RentalCartButton : MonoBehaviour {

	[SerializeField]
	private UILabel rentalDaysLabel;
	[SerializeField]
	private UILabel crystalAmountLabel;
	[SerializeField]
	private UISprite disableSprite;
	[SerializeField]
	private UIButton button;

	private RentalCartCourse rentalCourse;

	public Action<RentalCartCourse> onTap;

	/// <summary>
	/// Write-only toggle: the disable overlay is shown exactly when the button cannot be clicked.
	/// </summary>
	public bool IsEnabled {
		set {
			disableSprite.enabled = !value;
			button.isEnabled = value;
		}
	}

	public void Initialize(RentalCartCourse rentalCourse) {
		this.rentalCourse = rentalCourse;

		disableSprite.enabled = false;
		rentalDaysLabel.text = rentalCourse.SpanText;
		crystalAmountLabel.text = rentalCourse.Price.ToString();
		crystalAmountLabel.text = rentalCourse.PriceText;
	}

	/// <summary>
	/// Nothing happens if no handler has been assigned.
	/// </summary>
	public void OnButtonTap() {
		if (onTap != null) {
			onTap(rentalCourse);
		}
	}
}

public class RentalCartCourse {
	private ShoppingCartModel shoppingCartModel;
	private int index;

	public int mstShoppingCartSettingId;
	public int price;
	public int extendPrice;
	public int span;

	public RentalCartCourse(ShoppingCartModel model, MstShoppingCart mst, int index) {
		shoppingCartModel = model;
		this.index = index;

		var settings = new List<MstShoppingCartSetting>(mst.Settings);
		// Sorts ascending by price, so the index selects the nth cheapest setting.
		settings.Sort((MstShoppingCartSetting l, MstShoppingCartSetting r) => {
			return l.Price - r.Price;
		});

		// The index must be below the number of settings, or the list indexer throws.
		var setting = settings[index];
		if (index == 0 && model.IsFreeCart) {
			price = 0;
		} else {
			price = setting.Price;
		}
		mstShoppingCartSettingId = setting.Id;
		extendPrice = setting.ExtendPrice;
		span = setting.Span;
	}

	public int Price {
		get {
			return price;
		}
	}

	public bool IsFreeCource {
		get {
			return (index == 0 && shoppingCartModel.IsFreeCart);
		}
	}

	public string PriceText {
		get {
			if (shoppingCartModel.IsFreeCart && IsFreeCource) {
				return Localization.Get("ShoppingCartItem.RentalFree.General");
			} else {
				return Price.ToString();
			}
		}
	}

	/// <summary>
	/// For the free first course, the span comes from MstShoppingCart constants, using the
	/// first-free span when the model allows a first free rental; other courses use the setting's
	/// own span.
	/// </summary>
	public int Span {
		get {
			if (shoppingCartModel.IsFreeCart && IsFreeCource) {
				if (shoppingCartModel.IsRentableFreeFirst) {
					return MstShoppingCart.FirstFreeRentalSpan;
				} else {
					return MstShoppingCart.FreeRentalSpan;
				}
			} else {
				return span;
			}
		}
	}

	public string SpanText {
		get {
			// The span is read as seconds and cut to whole hours by integer division. For example,
			// 172800 gives 48 hours and then 2 days; 100000 gives 27 hours and then 1 day,
			// dropping the remainder; 7200 gives 2 hours.
			var hours = Span / 60 / 60;
			if (hours >= 24) {
				return Localization.Format("GameTime.Day", hours / 24);
			}
			return Localization.Format("GameTime.Hour", hours);
		}
	}
}

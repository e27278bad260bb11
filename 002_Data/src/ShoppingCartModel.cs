/*
 * Models one rentable shopping cart slot and runs its life cycle: rent, send an avatar shopping,
 * complete or cut the time short, then collect. Most actions update the local fields and then
 * return the matching ShoppingCartApi promise. GoCart is the exception and only writes its fields
 * once the server succeeds. Derived flags read those fields to tell the UI which state the cart is
 * in.
 */
using UniRx;
using Api;
using UniPromise;
using Data;
using Mst = Model.MstShoppingCart;

public class ShoppingCartModel : BaseModel {
	/// <summary>
	/// Number of cart slots; slot number 1 is the free cart.
	/// </summary>
	public static readonly int CartMax = 4;
	public int cartNumber;

	public int? avatarId;
	public int? mstProductId;
	public int? mstCostumeColorId;
	public int amount;
	public GameTime? rentalStartAt;
	public GameTime rentalEndAt;
	public GameTime? shoppingStartAt;
	public GameTime? shoppingEndAt;
	public bool completed;
	public string soldUserName;
	public bool forceComplete;

	/// <summary>
	/// Together with IsPurchased and IsGoToShopping this splits a cart into three exclusive states:
	/// product set and not completed, product set and completed, or no product.
	/// </summary>
	public bool IsShopping { get { return mstProductId != null && !completed; } }
	public bool IsPurchased { get { return mstProductId != null && completed; } }
	public bool IsGoToShopping { get { return !IsShopping && !IsPurchased; } }
	public bool IsRented { get { return GameTime.Now < rentalEndAt; } }
	public bool IsNotRentFreeCart {
		get { return IsFreeCart && !IsRentableFree; }
	}
	/// <summary>
	/// A cart that has never been rented has no rental start time.
	/// </summary>
	public bool IsEmptyModel { get { return rentalStartAt == null; } }
	public bool IsFreeCart {
		get {
			return cartNumber == 1;
		}
	}
	public bool IsRentableFreeFirst {
		get { return IsFreeCart && IsEmptyModel; }
	}
	/// <summary>
	/// The free cart can be rented for free when it is not in an active rental and was either never
	/// rented or its recovery span has passed since the last rental start.
	/// </summary>
	public bool IsRentableFree {
		get {
			if (!IsFreeCart) return false;
			if (IsRented) return false;
			if (IsRentableFreeFirst) return true;
			return NextRentableFreeTime < GameTime.Now;
		}
	}
	/// <summary>
	/// For example, a start of 10:00 with a span of 3600 seconds gives 11:00; with no start the
	/// default GameTime is used as the base.
	/// </summary>
	public GameTime NextRentableFreeTime {
		get {
			var span = Mst.FreeRentalRecoverSpan;
			return (rentalStartAt ?? new GameTime()).AddSeconds(span);
		}
	}
	/// <summary>
	/// Whole seconds until rental end, with the fraction truncated, formatted by GameTimeHelper.
	/// </summary>
	public string RemaingTimeRental {
		get {
			var value = rentalEndAt - GameTime.Now;
			var seconds = (int)value.TotalSeconds;
			return GameTimeHelper.GetTimeText(seconds, true, false);
		}
	}
	public string ProductIconPath {
		get {
			if (mstProductId == null) return null;
			var product = Game.Mst.Products.FetchById(mstProductId.Value);
			if (product.IsItem) return product.MstItem.ImagePath;
			// For costume products mstCostumeColorId must be set, since its Value is read without
			// a check.
			if (product.IsCostume) {
				var costume = Game.Mst.Costumes.FetchById(product.ProductId);
				var color = Game.Mst.CostumeColors.FetchById(mstCostumeColorId.Value);
				return costume.ThumbnailPath(color);
			}
			return null;
		}
	}

	public bool NormalComplete { get { return !forceComplete; } }

	/// <summary>
	/// The rental window is set locally before the request, so the API call sees the new times.
	/// </summary>
	public Promise<UniRx.Unit> Rental(RentalCartCourse course) {
		SetRentalSpan(course);
		return Api.ShoppingCartApi.Rental(this, course);
	}

	public Promise<UniRx.Unit> FreeRental(RentalCartCourse course) {
		SetRentalSpan(course);
		return Api.ShoppingCartApi.FreeRental();
	}

	void SetRentalSpan(RentalCartCourse course) {
		var now = GameTime.Now;
		rentalEndAt = now.AddSeconds(course.Span);
		rentalStartAt = now;
	}

	/// <summary>
	/// Cart fields are written only after the server accepts. On a conflict the rental is ended at
	/// once so IsRented turns false.
	/// </summary>
	public Promise<UniRx.Unit> GoCart(AvatarModel avatar, int mstProductId, int amount, Model.MstCostumeColor mstCostumeColor) {
		return Api.ShoppingCartApi.GoCart(this, avatar, mstProductId, amount, mstCostumeColor)
			.Done(_ => {
				this.avatarId = avatar.id;
				this.amount = amount;
				this.mstProductId = mstProductId;
				this.mstCostumeColorId = mstCostumeColor == null ? (int?)null : mstCostumeColor.Id;
				shoppingStartAt = GameTime.Now;
				shoppingEndAt = GameTime.Now.AddSeconds(ShoppingTimeSec(avatar));
			})
			.Conflict((string message) => {
				rentalEndAt = GameTime.Now;
			});
	}

	/// <summary>
	/// Marks the cart done locally before the request; forceComplete false keeps NormalComplete
	/// true, which is what separates this from ChopTime.
	/// </summary>
	public Promise<UniRx.Unit> Complete() {
		completed = true;
		shoppingEndAt = GameTime.Now;
		avatarId = null;
		forceComplete = false;
		return Api.ShoppingCartApi.Complete(this);
	}

	public Promise<UniRx.Unit> ChopTime() {
		completed = true;
		shoppingEndAt = GameTime.Now;
		avatarId = null;
		forceComplete = true;
		return Api.ShoppingCartApi.ChopTime(this);
	}

	/// <summary>
	/// Resets every shopping field, returning the cart to the IsGoToShopping state while keeping
	/// the rental.
	/// </summary>
	public Promise<UniRx.Unit> Collect() {
		completed = false;
		avatarId = null;
		mstProductId = null;
		mstCostumeColorId = null;
		amount = 0;
		shoppingStartAt = null;
		shoppingEndAt = null;
		soldUserName = null;
		forceComplete = false;
		return Api.ShoppingCartApi.Collect(this);
	}


	public static Promise<UniRx.Unit> Sell(VisitingShopperRequestModel shopperRequest) {
		return Api.ShoppingCartApi.Sell(shopperRequest);
	}

	/// <summary>
	/// Shopping time shrinks as work velocity grows, and the result is truncated to whole seconds:
	/// a ReturningSpan of 600 and a velocity of 2 give 300.
	/// </summary>
	public static int ShoppingTimeSec(AvatarModel avatar) {
		return (int)(Mst.ReturningSpan / avatar.ability.WorkVelocity);
	}
}

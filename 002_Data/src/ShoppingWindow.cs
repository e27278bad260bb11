/*
 * Order window for sending a cart shopping: the user picks a product from one of three tabbed
 * lists (barn items, silo items, costumes), sets an amount in a detail panel, and sends the cart
 * out. The barn list is built in Initialize, while the silo and costume lists are built the first
 * time their tab is pressed. Every real tab switch clears the selection. The go button is
 * re-evaluated after Initialize, tab switches and amount changes. It is disabled when no product
 * is chosen, disabled with a notice for costumes while the cart is free, and otherwise enabled
 * only if the user can pay.
 */
using UnityEngine;
using Model;

public class ShoppingWindow : WindowUI {

	[SerializeField]
	private ShoppingItemListView barnView = null;

	[SerializeField]
	private ShoppingItemListView siloView = null;

	[SerializeField]
	private ShoppingItemListView apparelView = null;

	[SerializeField]
	private ShoppingItemDetailView details = null;

	[SerializeField]
	private UIButton apparelTab = null;

	[SerializeField]
	private GameObject apparelInactiveLabel = null;

	[SerializeField]
	private UIButton goButton = null;

	private ShoppingCart cart;
	private AvatarModel avatar;
	private ItemCollection inventory;
	private CostumeItemCollection costumes;
	private ShoppingItem currentItem;

	public System.Action OnGoShopping;

	public void Initialize(ShoppingCart cart, AvatarModel avatar) {
		this.cart = cart;
		this.avatar = avatar;

		inventory = Game.User.Items;
		costumes = Game.User.Costumes;

		details.OnAmountChange = OnAmountChange;
		details.SetAvatar(avatar);

		barnView.Initialize(inventory, ItemStoreType.InBarn, OnItemSelect);

		SetEnableGoShoppingButton();
	}

	private void OnItemSelect (ShoppingItem shoppingItem, MstItem mstItem) {
		currentItem = shoppingItem;
		details.SetItem(mstItem);
	}

	private void OnCostumeSelect(ShoppingItem shoppingItem, MstCostume mstCostume, MstCostumeColor mstColor) {
		currentItem = shoppingItem;
		details.SetCostume(mstCostume, mstColor);
	}

	public void BarnButton () {
		// The list is built on first use even if its tab is already showing.
		if (!barnView.IsInitialize) {
			barnView.Initialize(inventory, ItemStoreType.InBarn, OnItemSelect);
		}

		// 表示中はスルー
		if (barnView.gameObject.activeSelf) { return; }

		barnView.gameObject.SetActive(true);
		siloView.gameObject.SetActive(false);
		apparelView.gameObject.SetActive(false);
		// The selection is cleared before switching, so the newly shown list always receives a
		// null current item.
		ResetSelecting();
		barnView.SetCurrentItem(currentItem);

		SetEnableGoShoppingButton();
	}

	public void SiloButton() {
		if (!siloView.IsInitialize) {
			siloView.Initialize(inventory, ItemStoreType.InSilo, OnItemSelect);
		}

		// 表示中はスルー
		if (siloView.gameObject.activeSelf) { return; }

		siloView.gameObject.SetActive(true);
		barnView.gameObject.SetActive(false);
		apparelView.gameObject.SetActive(false);
		ResetSelecting();
		siloView.SetCurrentItem(currentItem);

		SetEnableGoShoppingButton();
	}

	public void ApparelButton() {
		if (!apparelView.IsInitialize) {
			apparelView.Initialize(costumes, OnCostumeSelect);
		}

		// 表示中はスルー
		if (apparelView.gameObject.activeSelf) { return; }

		apparelView.gameObject.SetActive(true);
		barnView.gameObject.SetActive(false);
		siloView.gameObject.SetActive(false);
		ResetSelecting();
		apparelView.SetCurrentItem(currentItem);

		SetEnableGoShoppingButton();
	}

	protected override void OnAppear () {
		// The amount slider is refreshed before the base appear logic runs.
		details.UpdateSlider();
		base.OnAppear ();
	}

	protected override void WillDisappear() {
		// Any open color picker is closed before the window goes away.
		apparelView.ClosePicker();
		base.WillDisappear();
	}

	private void OnAmountChange() {
		SetEnableGoShoppingButton();
	}

	/// <summary>
	/// Re-checks the product, the free-cart costume rule and the user's money before sending; if
	/// any check fails, it returns silently.
	/// </summary>
	public void GoShopping() {
		if (details.TargetProduct == null) { return; }
		if (details.TargetProduct.IsCostume && cart.Model.IsFreeCart) { return; }

		var user = Game.User;

		if (!user.IsEnoughMoney(details.Price)) { return; }

		// Input stays locked until GoToShopping calls back. The callback unlocks first, stops if
		// the window was destroyed in the meantime, and otherwise fires OnGoShopping and closes.
		SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Normal);
		cart.GoToShopping(avatar, details.TargetProduct, details.TargetColor, details.ItemAmount, () => {
			SingletonBehaviour<UIManager>.Instance.Unlock();
			if (AlreadyDestroyed()) { return; }

			if (OnGoShopping != null) {
				OnGoShopping();
			}
			Close();
		});
	}

	private void ResetSelecting () {
		currentItem = null;
		details.SetItem(null);
	}

	/// <summary>
	/// Also used as the OnAmountChange handler, so changing the amount updates both the price check
	/// and the button state.
	/// </summary>
	private void SetEnableGoShoppingButton() {
		var product = details.TargetProduct;
		if (product == null) {
			goButton.isEnabled = false;
			apparelInactiveLabel.SetActive(false);
			details.EnableAmountButtons(false);
		} else if (cart.Model.IsFreeCart && product.IsCostume) {
			// 無料ガチャ中の衣装はボタンを殺す
			goButton.isEnabled = false;
			apparelInactiveLabel.SetActive(true);
			details.EnableAmountButtons(false);
		} else {
			goButton.isEnabled = Game.User.IsEnoughMoney(details.Price);
			apparelInactiveLabel.SetActive(false);
			details.EnableAmountButtons(true);
		}
	}
}

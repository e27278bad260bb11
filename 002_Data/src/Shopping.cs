/*
 * Displays one shopping-cart trip: the item icon and amount, a walking avatar, and a countdown.
 * SetupTimer subscribes OnShoppingComplete to the cart counter and lets the countdown spend
 * crystals to finish early. ReleaseCounter removes that same subscription. OnShoppingComplete
 * should be assigned before SetupTimer and left unchanged until ReleaseCounter, because += and -=
 * use the delegate value held at each call.
 */
using System;
using UnityEngine;

public class Shopping : MonoBehaviour {

	private ShoppingCart cart;

	[SerializeField]
	private UI2DSprite itemIcon;
	[SerializeField]
	private UILabel itemAmountLabel;
	[SerializeField]
	private RemainingTime remainingTime;
	[SerializeField]
	private UIAvatarView avatarView;

	public System.Action OnShoppingComplete;
	private int remainingTimeDepth;

	public void Initialize(ShoppingCart cart, int viewDepth) {
		this.cart = cart;
		this.remainingTimeDepth = viewDepth;
	}

	public void SetupTimer() {
		var counter = cart.Counter;
		// Without a counter there is no timer, and no callbacks are hooked up.
		if (counter == null) { return; }

		counter.OnCompleted += OnShoppingComplete;

		remainingTime.Initialize(counter);
		remainingTime.BaseDepth = remainingTimeDepth;
		remainingTime.OnCrystalUsed = (needCrystal, applyMethod) => {
			// The UI stays locked while ChopTime runs, and both the success and error callbacks
			// unlock first.
			SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Normal);
			cart.ChopTime(() => {
				SingletonBehaviour<UIManager>.Instance.Unlock();
				if (applyMethod != null) { applyMethod(needCrystal, Vector3.zero); }
				if (OnShoppingComplete != null) { OnShoppingComplete(); }
			}, (string message) => {
				SingletonBehaviour<UIManager>.Instance.Unlock();
				ConfirmWindow.GenerateOK(message);
				remainingTime.CloseDiamondWindow();
				// Even on failure, the completion callback runs after the error is shown and the
				// crystal window is closed.
				if (OnShoppingComplete != null) { OnShoppingComplete(); }
			});
		};

	}

	public void UpdateView() {
		var model = cart.Model;

		itemAmountLabel.text = model.amount.ToString();

		SingletonBehaviour<AssetManager>.Instance.Get<Sprite>(model.ProductIconPath, sprite => {
			itemIcon.sprite2D = sprite;
		});

		avatarView.Load(cart.Avatar.ModelData, null);
		avatarView.AnimationRequest = AnimationRequest.Avatar.Walk("Shopping");
	}

	public void ReleaseCounter() {
		var counter = cart.Counter;
		if (counter != null) {
			counter.OnCompleted -= OnShoppingComplete;
		}
	}
}

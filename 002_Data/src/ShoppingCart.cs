/*
 * Runs one field shopping cart through a cycle: it sends an avatar out with a purchase, runs a
 * countdown while the avatar shops, then shows the bought product on the cart so it can be
 * collected. GoToShopping, ChopTime, BoughtFromUser and Collect return early until Initialize has
 * set both facility and model. The timer's completion, ChopTime and BoughtFromUser all end in
 * ReturnFormShopping, which stops the timer and tells the facility whether the avatar has to walk
 * back. OnAvatarReturned and Initialize spawn the field product, and Collect grants it, clears the
 * cart and resets the stored message-shown flag.
 */
using UnityEngine;
using UniRx;
using System;
using Model;

/// <summary>
/// アバターが買い物に行く買い物カート
/// </summary>
public class ShoppingCart : FieldObject {
	// 買い物カートにアバターがやってくるステータス
	private enum ShoppingStatus {
		// 何もしていない
		Empty,
		// アバターの到着待ち
		WaitForAvatar,
		// 買い物中
		Shopping,
		// アバターが帰っていく途中で時間切れ
		GoBack,
		// 商品化済みの状態
		LoadItem,
	}

	/// <summary>
	/// Receives the OnShoppingStart, OnShoppingReturned and OnCollect callbacks, and is passed to
	/// each spawned product.
	/// </summary>
	private ShoppingCartFacility facility;
	/// <summary>
	/// Null whenever no countdown is running for this cart; StopRemainingTimer puts it back to
	/// null.
	/// </summary>
	private ShoppingCartCounter counter;
	// 購入するアバター(作成ウィンドウを表示してる時だけ利用)
	public AvatarControl Avatar { get; set; }
	// モデル
	public ShoppingCartModel Model { get { return model; } }
	// 残り時間
	public ShoppingCartCounter Counter { get { return counter; } }
	private ShoppingCartModel model;
	private FacilityProduct product;// フィールド上の商品
	/// <summary>
	/// ReturnFormShopping reads this to tell whether the avatar is still on its way (WaitForAvatar)
	/// or already at the shop.
	/// </summary>
	private ShoppingStatus status;
	private AvatarNamePlate plate;
	private readonly Vector3 namePlateOffset = new Vector3(0, 45);
	private bool IsInitialized { get { return facility != null && model != null; } }
	public bool HasFieldProduct { get { return product != null; } }

	/// <summary>
	/// モデルから初期化
	/// </summary>
	public void Initialize(ShoppingCartFacility facility, ShoppingCartModel model) {
		this.facility = facility;
		this.model = model;
		// When restoring from a saved model, a cart that is still shopping resumes its timer and
		// hides its sprite because the avatar is away; a purchased cart shows its product. In any
		// other case status keeps its default, Empty.
		if (this.model.IsShopping) {
			SetRemainingTimer();
			spRenderer.enabled = false;
			status = ShoppingStatus.Shopping;
		} else if (this.model.IsPurchased) {
			InstantiateProduct();
			status = ShoppingStatus.LoadItem;
		}
	}

	// ----------------------------------------------
	// タイマー関連
	// ----------------------------------------------

	// 終了時刻を設定する
	private void SetRemainingTimer() {
		// Stopping first means a second call never leaves an older counter running with this
		// cart's completion callback.
		StopRemainingTimer();

		counter = new ShoppingCartCounter(model);
		counter.Initialize(
			model.shoppingStartAt.Value,
			model.shoppingEndAt.Value
		);
		counter.OnCompleted = OnCompleted;
		RemainingTimeExecuter.StartTimer(counter);

		// The notification is scheduled only if cart notifications are on and the finish time does
		// not fall in the silent period. It is keyed by cartNumber, so ChopTime, BoughtFromUser
		// and InstantiateProduct can cancel it.
		if (Game.User.notification.Check (NotificationModel.Type.Cart) && !NotificationModel.CheckSilentTime(counter.RemainSeconds)) {
			// Stays empty when the product is neither an item nor a costume.
			string name = string.Empty;
			Model.MstProduct product = Game.Mst.Products.FindById(model.mstProductId.Value);
			if (product.IsItem) {
				name = product.MstItem.Name;
			} else if (product.IsCostume) {
				name = product.MstCostume.Name;
			}

			LocalNotificationManager.SetNotification (Localization.Format ("ShoppingCart.Notification", name), counter.RemainSeconds, model.cartNumber);
		}
	}

	// 終了時刻を取りやめる
	public void StopRemainingTimer() {
		if (counter == null) {
			return;
		}
		// Detaches the callback so that this cart no longer reacts to the old counter.
		counter.OnCompleted = null;
		RemainingTimeExecuter.StopTimer(counter);
		counter = null;
	}

	/// <summary>
	/// 自分の商品を買いに行く処理
	/// (API送信 -> モデル操作 -> 表示)
	/// callbackはHomeMapEditorのCartBox.OnAvatarPurchaseの処理が終わったことを通知するために必要
	/// </summary>
	public void GoToShopping(AvatarModel avatar, Model.MstProduct product, Model.MstCostumeColor mstCostumeColor, int amount, Action callback) {
		if (!IsInitialized) {
			return;
		}
		UserModel user = Game.User;
		// Price is the unit price times the amount, for example 30 × 4 = 120.
		int requiredMoney = product.KioskDefaultMoney * amount;
		if (!user.IsEnoughMoney(requiredMoney)) {
			// 機能的には所持金額が足りないとエラーになるが、作成ウィンドウ操作中に
			// 他端末からMoney消費等の通信を受け取ると失敗する可能性もある
			// そこで作成ウィンドウを開いた時点で(エラーにならないように)Moneyチェックを行い、ボタンを押せないようにしている
			return;
		}

		// Local money is deducted only when the request succeeds. Both the success path and the
		// conflict path run the callback, so the caller always learns that the request has ended.
		this.Model.GoCart(avatar, product.Id, amount, mstCostumeColor).Done(_ => {
			user.Money -= requiredMoney;
			// Moneyの減少アニメーション
			IconLauncher.Instance.CreateFallMoneyIcon(Vector3.zero, -requiredMoney);

			facility.OnShoppingStart(this, avatar);
			// The cart stays in WaitForAvatar until OnAvatarArrived moves it to Shopping.
			status = ShoppingStatus.WaitForAvatar;
			SetRemainingTimer();

			if (callback != null) {
				callback();
			}
		})
		.Conflict(message => {
			ConfirmWindow.GenerateOK(message, null);

			if (callback != null) {
				callback();
			}
		});
	}

	/// <summary>
	/// アバターが到着した直後の処理
	/// </summary>
	public void OnAvatarArrived() {
		status = ShoppingStatus.Shopping;
		// The sprite stays hidden while the avatar shops; OnAvatarReturned shows it again.
		spRenderer.enabled = false;
	}

	/// <summary>
	/// 残り時間のタイマーが完了した
	/// </summary>
	private void OnCompleted() {
		// Ignores a completion that arrives after the model has stopped shopping, for example once
		// ChopTime or BoughtFromUser has already ended the trip.
		if (!model.IsShopping) {
			return;
		}
		model.Complete();
		ReturnFormShopping();
	}

	// ----------------------------------------------
	// 他のプレイヤーとの交流
	// ----------------------------------------------

	/// <summary>
	/// お買い物中のアバターに時間短縮を依頼する
	/// </summary>
	public void ChopTime(Action callback = null, Action<string> conflict = null) {
		if(!IsInitialized) {
			return;
		}
		if (!model.IsShopping) {
			return;
		}
		// The return below starts at once, without waiting for the server; callback and conflict
		// only report the outcome.
		model.ChopTime().Done(_ => {
			if (callback != null) {
				callback();
			}
		}).Conflict(msg => {
			if (conflict != null) {
				conflict(msg);
			}
		});

		ReturnFormShopping();
		LocalNotificationManager.CancelNotification(model.cartNumber);
	}

	/// <summary>
	/// 他のプレイヤーが購入した
	/// </summary>
	public void BoughtFromUser(ShoppingCartModel m) {
		if (!IsInitialized) {
			return;
		}
		if (!model.IsShopping) {
			return;
		}
		// Takes on the other player's model, so later checks such as IsPurchased and
		// NormalComplete read its state.
		model = m;
		ReturnFormShopping();
		LocalNotificationManager.CancelNotification(model.cartNumber);
	}

	/// <summary>
	/// お買い物に行っていたアバターが帰ってくる
	/// </summary>
	private void ReturnFormShopping() {
		StopRemainingTimer();

		// アバターが店にいる場合は戻ってくる
		bool isEmpty = status == ShoppingStatus.WaitForAvatar;
		if (isEmpty) {
			facility.OnShoppingReturned(this, true);
			OnAvatarReturned();
		} else {
			facility.OnShoppingReturned(this, false);
			status = ShoppingStatus.GoBack;
		}
	}

	/// <summary>
	/// アバターが帰ってきた
	/// </summary>
	public void OnAvatarReturned() {
		spRenderer.enabled = true;
		Avatar = null;
		// The product appears only if the model is purchased, but status becomes LoadItem either
		// way.
		if (model.IsPurchased) {
			InstantiateProduct();
		}
		status = ShoppingStatus.LoadItem;
	}

	/// <summary>
	/// 商品を生成して名前を表示する
	/// </summary>
	private void InstantiateProduct() {
		// These early returns stop repeated calls from spawning a second product.
		if (productPosition == null) {
			return;
		}
		if (product != null) {
			return;
		}
		// 商品の生成
		product = FacilityProduct.InstantiateTo(productPosition.transform, facility);

		Model.MstProduct mstProduct = Game.Mst.Products.FindById(model.mstProductId.Value);
		if (mstProduct.IsItem) {
			product.Initialize(mstProduct.MstItem, OnProductTapped);
		} else if (mstProduct.IsCostume) {
			Model.MstCostumeColor mstColor = Game.Mst.CostumeColors.FetchById(model.mstCostumeColorId.Value);
			product.Initialize(mstProduct.MstCostume, mstColor, OnProductTapped);
		}

		// Only a normal completion gets a name plate. In the home scene it also gets a one-line
		// message, shown once per cart through the stored isShowed flag, which Collect clears.
		if (model.NormalComplete) {
			string userName = ShoppingCartDecorator.FamilyName(model);

			plate = SingletonBehaviour<UIManager>.Instance.GenerateUI<AvatarNamePlate>("AvatarNamePlate");
			plate.Initialize(product.gameObject, namePlateOffset, userName);
			// Outside home, the plate is shown but the notification cancel and the message are
			// skipped.
			if (!SceneContext.IsHome) {
				return;
			}
			LocalNotificationManager.CancelNotification(model.cartNumber);
			// ここから1行メッセージだす処理
			ShoppingCartRecode cartRecode = ShoppingCartStorage.FindOrCreate(model.cartNumber);
			if (cartRecode.isShowed) {
				return;
			}

			string itemName = string.Empty;
			if (mstProduct.IsItem) {
				itemName = mstProduct.MstItem.Name;
			} else if (mstProduct.IsCostume) {
				itemName = mstProduct.MstCostume.Name;
			}

			SingletonBehaviour<SimpleMessageNotifier>.Instance.Add(
				Localization.Format("SimpleMessage.ShoppingCart", itemName),
				SimpleMessage.Pattern.Default);

			cartRecode.isShowed = true;
			cartRecode.Save();
		}
	}

	private void OnProductTapped(FacilityProduct p) {
		// The tapped product is ignored; every tap goes through Collect's checks.
		Collect();
	}

	/// <summary>
	/// 商品を入手する
	/// </summary>
	/// <returns>true:入手できた false:入手できなかった</returns>
	public bool Collect() {
		if(!IsInitialized) {
			return false;
		}
		if (!model.IsPurchased) {
			return false;
		}

		// 商品の抽出
		Model.MstProduct mstProduct = Game.Mst.Products.FindById(model.mstProductId.Value);
		// A product that is neither an item nor a costume grants nothing, but the cart is still
		// emptied.
		if (mstProduct.IsItem) {
			// アイテムに空きがなかったら戻す
			if (!CollectAsItem(mstProduct)) {
				return false;
			}
		} else if (mstProduct.IsCostume) {
			// コスチュームに空きがなかったら戻す
			if (!CollectAsCostume()) {
				return false;
			}
		}
		// チェックを折る
		model.Collect();
		// 商品を破棄する
		if (HasFieldProduct) {
			Destroy(product.gameObject);
			product = null;
		}
		// ネームプレートを消す
		status = ShoppingStatus.Empty;
		if (plate != null) {
			plate.Close();
		}

		facility.OnCollect();

		// Clearing the flag lets the message for this cart's next purchase appear.
		ShoppingCartRecode cartRecode = ShoppingCartStorage.FindOrCreate(model.cartNumber);
		cartRecode.isShowed = false;
		cartRecode.Save();
		return true;
	}

	/// <summary>
	/// Icons fly from the product's on-screen position, or from the origin when no product is
	/// spawned.
	/// </summary>
	private Vector3 GetIconPosition() {
		if (HasFieldProduct) {
			return IconLauncher.Instance.WorldToUIPoint(product.transform);
		}
		return Vector3.zero;
	}

	private bool CollectAsItem(Model.MstProduct mstProduct) {
		if (! Game.User.Items.CanObtain(mstProduct.MstItem, model.amount)) {
			// The full-inventory message depends on where the item is stored: barn or silo.
			if (mstProduct.MstItem.Stored == ItemStoreType.InBarn) {
				NoticeFieldMessage(Localization.Get("FacilitySlot.InventoryMax.Barn"));
			} else {
				NoticeFieldMessage(Localization.Get("FacilitySlot.InventoryMax.Silo"));
			}

			return false;
		}

		Vector3 startPos = GetIconPosition();
		// ホーム画面でも倉庫のICONへ飛んでいく
		IngameController.Instance.ObtainItemWithHomingIcon(mstProduct.MstItem, model.amount, startPos);
		// The experience gained equals the amount collected.
		IngameController.Instance.AddExp(model.amount, startPos, IconLauncher.Type.Homing);

		return true;
	}

	private bool CollectAsCostume() {
		if (! Game.User.Costumes.CanObtain(model.amount)) {
			NoticeFieldMessage(Localization.Get("ApparelWorkshopSlot.InventoryMax"));
			return false;
		}
		Model.MstCostume mstCostume = Game.Mst.Products.FetchById(model.mstProductId.Value).MstCostume;
		Model.MstCostumeColor costumeColor = Game.Mst.CostumeColors.FetchById(model.mstCostumeColorId.Value);

		Vector3 startPos = GetIconPosition();
		// ホーム画面でもコスチュームのICONへ飛んでいく
		IngameController.Instance.ObtainCostumeWithHomingIcon(mstCostume, costumeColor, model.amount, startPos);
		IngameController.Instance.AddExp(model.amount, startPos, IconLauncher.Type.Homing);

		return true;
	}

	#region inspector
	[SerializeField]
	private GameObject productPosition;
	[SerializeField]
	private SpriteRenderer spRenderer;
	#endregion
};

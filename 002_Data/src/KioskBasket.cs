/*
 * Drives one kiosk basket slot, for the player's own kiosk or a neighbour's. Initialize stores the
 * product model and context flags, and LoadProduct then picks the panel: the add slot when there
 * is no model, the sold panel, or the exhibited item or costume. OnTap routes by isHome.
 * Own-basket taps extend the kiosk, collect proceeds, open the exhibit menu or open the item
 * select window. Neighbour taps run purchase checks and then Purchase. Server calls run under a UI
 * lock and change local state only in Done; Conflict shows the message. After collecting or
 * cancelling, KioskClear swaps in an empty model that keeps the slot's basketNumber.
 */
using UnityEngine;
using System;
using UniRx;
using UniPromise;

public class KioskBasket : MonoBehaviour
{
	/// <summary>
	/// Sound keys: cancelSe plays when the cancel window opens, selectSe when the item select
	/// window opens, and collectionSe when money is collected.
	/// </summary>
	[SerializeField]
	string cancelSe = "se_common_open";

	[SerializeField]
	string selectSe = "se_common_decide";

	[SerializeField]
	string collectionSe = "se_common_decide";

	[SerializeField]
	GameObject KioskItemSelectDialogs;
	/// <summary>
	/// type01Buy is the sold panel shown by SoldOut and hidden after collection, type02Item shows
	/// an exhibited product, and type03add marks an empty slot that can be opened.
	/// </summary>
	[SerializeField]
	GameObject type01Buy;
	[SerializeField]
	GameObject type02Item;
	[SerializeField]
	GameObject type03add;

	[SerializeField]
	InventoryItem inventoryItem;

	[SerializeField]
	InventoryCostume inventoryCostume;

	[SerializeField]
	UILabel selectItemMoney;
	[SerializeField]
	UILabel sellPrice;
	[SerializeField]
	UILabel sellUser;

	[SerializeField]
	BoxCollider col;

	[SerializeField]
	GameObject maleIcon;
	[SerializeField]
	GameObject femaleIcon;

	[SerializeField]
	GameObject friendOnlyIcon;

	KioskProductModel kioskModel;
	/// <summary>
	/// Chooses between the own-kiosk and neighbour tap paths, and whether the neighbour level check
	/// in LoadProductImageIcons applies.
	/// </summary>
	bool isHome;

	/// <summary>
	/// When isBookmark is set, CheckFriend answers from isFriend instead of querying the current
	/// neighbour user.
	/// </summary>
	bool isBookmark;
	bool isFriend;

	#region callback

	/// <summary>
	/// Raised once a conflict message window has appeared after a failed Delete or Purchase.
	/// </summary>
	public Action OnConflict;

	/// <summary>
	/// Raised when an own basket with no model is tapped.
	/// </summary>
	public Action onExtension;

	#endregion

	#region property

	public KioskProductModel Kiosk
	{
		get
		{
			return kioskModel;
		}
	}

	#endregion

	#region public method

	public void Initialize(KioskProductModel kiosk, bool isHome, bool isBookmark = false, bool isFriend = false)
	{
		this.kioskModel = kiosk;
		this.isHome = isHome;
		this.isBookmark = isBookmark;
		this.isFriend = isFriend;

		LoadProduct(isHome);
	}

	public void OnTap()
	{
		if (isHome) {
			TapedInHome ();
		} else {
			TapedInNeighborHome ();
		}
	}
		
	/// <summary>
	/// A null model shows only the add slot and returns before the friend-only icon is touched. On
	/// an own kiosk, a product that is neither sold nor exhibited leaves the panels as they are,
	/// while on a neighbour's kiosk it becomes untappable.
	/// </summary>
	void LoadProduct(bool isHome)
	{
		// 新しいカゴ
		if (Kiosk == null) {
			type03add.gameObject.SetActive (true);
			return;
		}

		// 自分のキオスク
		if (Kiosk.IsSold) {
			// ユーザが買った
			SoldOutByUser();
		} else if (Kiosk.IsNpcSold) {
			// NPCによる売却
			SoldOutByNPC();
		} else if (Kiosk.IsExhibit) {
			// 商品を展示中
			type02Item.gameObject.SetActive (true);
			type01Buy.gameObject.SetActive (false);
			LoadProductImageIcons(isHome);
		} else  if (!isHome) {
			// ご近所キオスク
			SetColliderOff ();
		}
		friendOnlyIcon.SetActive (Kiosk.friendOnly);
	}

	/// <summary>
	/// For items, this shows the player's own inventory entry for the same master id, labelled with
	/// the kiosk amount. On a neighbour kiosk it is greyed and untappable when the recipe level
	/// exceeds the user's, e.g. required 12 against level 10.
	/// </summary>
	void LoadProductImageIcons(bool isHome)
	{
		if (Kiosk.IsItemType) {
			inventoryItem.gameObject.SetActive (true);
			inventoryCostume.gameObject.SetActive (false);

			var user = Game.User;
			var items = Game.User.Items;
			var item = Game.User.Items.FindByMstID(Kiosk.mstItemId);
			var itemReceipe = MstItemRecipe.FindByMstItemId (Kiosk.mstItemId);
			inventoryItem.Initialize(item);
			inventoryItem.SetAmountLabelText(Kiosk.amount.ToString());

			if(!isHome){
				if(itemReceipe.RequiredLevel > user.Level){
					inventoryItem.SetColor (Color.gray);
					SetColliderOff ();
				}
			}
		} else if (Kiosk.IsCostumeType) {
			inventoryItem.gameObject.SetActive (false);
			inventoryCostume.gameObject.SetActive (true);
			var costume = Game.Mst.Costumes.FetchById(Kiosk.mstCostumeId);
			var color = Game.Mst.CostumeColors.FetchById(Kiosk.mstCostumeColorId);
			inventoryCostume.UpdateView(costume,color, Kiosk.amount);

			// Exactly one gender icon is shown when the costume is male or female; any other
			// gender hides both.
			maleIcon.SetActive(costume.Gender == AvatarModel.Gender.Male);
			femaleIcon.SetActive(costume.Gender == AvatarModel.Gender.Female);
		}

		selectItemMoney.text = Kiosk.SellPrice.ToString();
	}

	/// NPCに購入された時
	void SoldOutByNPC()
	{
		SoldOut();
	}

	/// ユーザに購入された時
	void SoldOutByUser()
	{
		SoldOut();
	}

	/// <summary>
	/// Swaps the exhibit panel for the sold panel, filling in the sale price and the buyer's name.
	/// </summary>
	void SoldOut()
	{
		type02Item.gameObject.SetActive(false);
		type01Buy.gameObject.SetActive(true);
		sellPrice.text = Kiosk.SellPrice.ToString();
		sellUser.text = Kiosk.purchasedUserName;
	}

	#region expansion

	/// <summary>
	/// Yields an empty own basket, so it shows the add slot and a tap goes to onExtension.
	/// </summary>
	public void InitializeExpansion()
	{
		this.Initialize(null, true);
	}

	#endregion

	#region new item setting

	//「新商品設定」から陳列した時
	public void Exhibition(KioskProductModel kiosk)
	{
		// Deducts the exhibited amount from the player's local stock before redrawing the basket
		// as an own kiosk.
		kioskModel = kiosk;
		if(kiosk.IsItemType){
			var item = Game.User.Items.Find (i => i.Mst.Id == kiosk.mstItemId);
			item.DecreaseAmount(kiosk.amount);
		} else if(kiosk.IsCostumeType){
			var costume = Game.Mst.Costumes.FetchById(kiosk.mstCostumeId);
			var color = costume.Colors.FetchById(kiosk.mstCostumeColorId);
			Game.User.Costumes.DecreaseAmount(costume,color,kiosk.amount);
		}
			
		LoadProduct(true);
	}

	#endregion

	#region effect

	public void increaseEffect()
	{
		// Needs an Effect component on this same GameObject.
		var effect = GetComponent<Effect>();
		effect.Show();
	}

	#endregion

	#region pocket money

	/// <summary>
	/// Launches a homing money icon from the basket and adds SellPrice to the player's money at
	/// once, without waiting for the icon.
	/// </summary>
	void GainMoney()
	{
		var position = transform.position;
		position =  gameObject.transform.position; // かまぼこの出現場所を修正

		IconLauncher.Instance.CreateHomingMoneyIcon(position,Kiosk.SellPrice);
		Game.User.Money += Kiosk.SellPrice;
	}

	#endregion

	/// <summary>
	/// The checks run in order: no model, sold by a user, sold by an NPC, exhibited, then nothing
	/// exhibited. A select window is opened only when none is already held in dialog.
	/// </summary>
	void TapedInHome()
	{
		if (Kiosk == null) {
			// 新しくボックスを解放する
            if (onExtension != null)
            {
                onExtension();
            }
			return;
		}

        if (Kiosk.IsSold)
        {
			friendOnlyIcon.SetActive(false); //お金もらうと消す

            // 売れた時 -> お金を頂ける
            CollectMoney();
        } 
        else if (Kiosk.IsNpcSold)
        {
			friendOnlyIcon.SetActive(false); //お金もらうと消す

            // NPCに購入された時 -> お金を頂ける
            CollectMoney();
        } 
        else if (Kiosk.IsExhibit)
        {
            // 物販中はいつでも取り下げることが出来る
            var view = UIManager.Instance.PresentUI<KioskBasketMenuView>();
            view.Initialize(kioskModel.friendOnly, transform);
            // Takes the next unused panel depth so the menu draws above the panels already open.
            view.BaseDepth = UIPanel.nextUnusedDepth;
            view.onFriendOnly = OnFriendOnly;
            view.onSaleCancel = OpenCancelWindow;
        } 
        else if (dialog == null)
        {
            // 商品未陳列の時 -> 商品を展示できるウィンドウを開く
			SoundManager.Instance.PlaySound(selectSe);
            dialog = UIManager.Instance.PresentUI("KioskItemSelectWindow") as KioskItemSelectWindow;
            dialog.Initialize(this);
        }
	}

	// KioskBasketMenuView => onFriendOnly
	void OnFriendOnly()
	{
		// Sends the friend-only toggle to the server. The first Done stores the returned model,
		// and the second sets the icon from that model's friendOnly, so the icon follows the
		// server's value rather than the menu's local toggle.
		Kiosk.SwithchSellType()
			.WithLock(UIManager.LockType.Transparent)
			.Done(kioskModel => {
				this.kioskModel = kioskModel; // サーバが返してくれたらkioskModelを更新
			})
			.Done(_ => { // サーバレスポンスが返ってきた後、先に変更したpolarityが戻るのを防止するため
				// サーバから返ってきたfriendOnlyに基いてアイコン設定
				friendOnlyIcon.SetActive(this.kioskModel.friendOnly);
			})
			.Conflict(msg => {
				ConfirmWindow.GenerateOK(msg);
			})
			.AddTo(this);
	}
	/// <summary>
	/// Reports revenue and pays out while the sold model is still held. KioskClear then replaces
	/// the model, after Collect has been called on the old one.
	/// </summary>
	void CollectMoney()
	{
		IngameController.Instance.Achieve(Model.MstAchievement.Categories.KioskRevenue, Kiosk.SellPrice);
		SoundManager.Instance.PlaySound (collectionSe);
		GainMoney();
		Kiosk.Collect();
		KioskClear();
		type01Buy.SetActive(false);
	}

    // 取り消し確認ウィンドウを開く
    UseDiamondWindow diamondWindow;
    void OpenCancelWindow()
    {
		if (diamondWindow != null) {
			return;
		}

		SoundManager.Instance.PlaySound (cancelSe);
		// Costs CrystalCalculator.KioskDestroy crystals. Any product that is not an item type is
		// shown with costume and gender icons.
		var needCrystal = CrystalCalculator.KioskDestroy;
		diamondWindow = UseDiamondWindow.GenerateYesNo(Localization.Get("Kiosk.Basket.Cancel.Description"), needCrystal, string.Empty);

		if (Kiosk.IsItemType) {
			diamondWindow.SetItemIcon (Kiosk.mstItemId);
		} else {
			var costume = Game.Mst.Costumes.FetchById (Kiosk.mstCostumeId);
			var color = Game.Mst.CostumeColors.FetchById (Kiosk.mstCostumeColorId);
			diamondWindow.SetCostumeIcon (costume, color);
			diamondWindow.SetGenderIcon (costume.Gender);
		}
			
		// The window supplies applyMethod, which UseDiamondBasket calls only after the server
		// confirms the delete.
		diamondWindow.onUseCrystal = applyMethod => UseDiamondBasket(needCrystal, applyMethod);
    }

	/// かご内アイテムをクリスタルを使って撤退させる
	/// このイベントはコンフィルムによりリトライ可能なので、
	/// 完了前に変更を加えてはならないことに注意せよ
	void UseDiamondBasket(int needCrystal, Action<int, Vector3> applyMethod)
	{
		// Crystals are spent and the basket cleared only in Done, so a conflict leaves the local
		// state untouched. In that case, the message window's OK closes the original cancel
		// window.
		Kiosk
			.Delete()
			.WithLock(UIManager.LockType.Transparent)
			.Done(_ => {
				if (applyMethod != null) {
					applyMethod (needCrystal, Vector3.zero);
				}
				type02Item.gameObject.SetActive(false);
				friendOnlyIcon.SetActive(false);
				KioskClear();
			})
			.Conflict(msg => {
				var confirm = ConfirmWindow.GenerateOK(msg);
				confirm.OnAppeared = () => {
					if (OnConflict != null) {
						OnConflict();
					}
				};
				confirm.onOK = _ => { // コンフィルムのOKが押下されたとき
					if (diamondWindow != null) {
						diamondWindow.Close(); // 元の撤退確認ウィンドウを消す
					}
				};
			})
			.AddTo(this);
	}

    /// <summary>
    /// Keeping basketNumber preserves the slot's identity while every product field returns to the
    /// new model's defaults.
    /// </summary>
    void KioskClear()
    {
        var newModel = new KioskProductModel();
        newModel.basketNumber = Kiosk.basketNumber;
        kioskModel = newModel;
    }

	#region neighbor

	/// ご近所さんのキオスクに触れた時
	void TapedInNeighborHome()
	{
		if (Kiosk.IsNpcSold || Kiosk.IsSold) {
			// NPCに購入された後、もしくはユーザに購入された後のアイテムに触れた時
			ConfirmWindow.GenerateOK (Localization.Get ("Kiosk.Basket.BuyAlready.Message"));
			return;
		} else if (Kiosk.IsExhibit) {
			UserModel user = Game.User;
			var price = Kiosk.SellPrice;

			// 持ち金が足りない
			if (!user.IsEnoughMoney (price)) {
				ConfirmWindow.GenerateOK (Localization.Get ("Kiosk.Basket.MoneyShortage.Message"));
				return;
			}

			// 相手がフレンド限定で、フレンドでない
			if (Kiosk.friendOnly && !CheckFriend ()) {
				ConfirmWindow.GenerateOK (Localization.Get ("Kiosk.Basket.NotFriendCantBuy.Message"));
				return;
			}

			// 自分のインベントリに余裕が無い
			if (Kiosk.IsItemType) {
				var items = Game.User.Items;
				var itemMaster = Game.Mst.Items.FetchById (Kiosk.mstItemId);
				bool isObtainable = items.CanObtain (itemMaster, Kiosk.amount);
				if (!isObtainable) {
					var message = "";
					if (itemMaster.Stored == 0) { // 納屋用設置物
						message = Localization.Get ("Kiosk.Basket.BarnInventoryMax.Message");
					} else { // サイロ用設置物
						message = Localization.Get ("Kiosk.Basket.SiloInventoryMax.Message");
					}
					ConfirmWindow.GenerateOK (message);
					return;
				}
			} else {
				var costumes = Game.User.Costumes;
				// Costume capacity is checked by amount alone; item capacity also depends on the
				// item master.
				bool isObtainable = costumes.CanObtain (Kiosk.amount);
				if (!isObtainable) {
					var message = Localization.Get ("Kiosk.Basket.CostumeInventoryMax.Message");
					ConfirmWindow.GenerateOK (message);
					return;
				}
			}

			// 購入
			Purchase(user, price);
		}
	}

	/// ご近所商品を購入
	void Purchase(UserModel user, int price)
	{
		// Goods are granted and the price deducted only after the server accepts the purchase. The
		// basket is redrawn when the falling money icon finishes, and the this != null check skips
		// the redraw if this Unity object has been destroyed in the meantime.
		Kiosk
			.Purchase(user.Nickname)
			.WithLock(UIManager.LockType.Normal)
			.Done(_ => {

				// 購入したアイテムを入手
				if (Kiosk.IsItemType) {
					Game.User.Items.ObtainItem(Kiosk.mstItemId, Kiosk.amount);
				} else {
					var mstCostume = Game.Mst.Costumes.FetchById(Kiosk.mstCostumeId);
					var mstCostumeColor = Game.Mst.CostumeColors.FetchById(Kiosk.mstCostumeColorId);
					Game.User.Costumes.IncreaseAmount(mstCostume,mstCostumeColor,Kiosk.amount);
				}

				user.Money -= price;
				IconLauncher.Instance.CreateFallMoneyIcon(Vector3.zero, -price, () => {
                    if (this != null)
                    {
                        LoadProduct(false);
                    }
                });
			})
			.Conflict(msg => {

				var confirm = ConfirmWindow.GenerateOK (msg);
				confirm.OnAppeared = () => {
					if (OnConflict != null) {
						OnConflict();
					}
				};
			})
			.AddTo(this);
	}

	bool CheckFriend()
	{
		// For a non-bookmarked visit, the current in-game user is read as a NeighborUserModel, and
		// either a game friendship or a real friendship counts.
		if (isBookmark) {
			return isFriend;
		} else {
			var neighbour = IngameController.Instance.User as NeighborUserModel;
			return neighbour.IsGameFriend || neighbour.IsRealFriend;
		}
	}
	#endregion

	void SetColliderOff()
	{
		// Makes the basket untappable by shrinking its collider to zero size.
		col.size = Vector3.zero;
	}

	#endregion

	#region This event in colliderButton.

	KioskItemSelectWindow dialog;

	#endregion
}

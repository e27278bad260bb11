/*
 * Runs a shopping cart facility whose fixed, serialized cart objects are bound to cart models,
 * while avatars sent shopping are linked to the facility and mapped to their cart. Restoring fills
 * the carts from IngameController's models and re-links the avatar of every cart still shopping,
 * falling back to a handoff butler when that avatar cannot be found. Carts report back through
 * OnShoppingStart and OnShoppingReturned, which link and unlink avatars. A tap at home first
 * collects one purchased cart's field product; otherwise it opens the cart window through a
 * tutorial insert. A shine effect marks the facility until that tutorial is done.
 */
using Model;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniPromise;
using UniRx;
using ZaldeTia;

/// <summary>
/// 御用聞きファシリティ
/// </summary>
public class ShoppingCartFacility : FacilityBase
{
	[SerializeField]
	private ShoppingCart[] shoppingCart;
	[SerializeField]
	private string collectionSe;
	[SerializeField]
	private GameObject shinningEffect;

	/// <summary>	生産施設にアバターを配置した時のゴールパスの絶対座標	</summary>
	[SerializeField]
	private Path2D gotoLocalPath = new Path2D();

	/// <summary>
	/// One cart per avatar; Dictionary.Add throws if the avatar is already present, so an avatar
	/// must be unlinked before it can be linked again.
	/// </summary>
	private Dictionary<AvatarModel, ShoppingCart> cartDict = new Dictionary<AvatarModel, ShoppingCart>();

	private ShoppingCartWindow window;
	
	public Path2D GotoLocalPath { get { return this.gotoLocalPath; } }

	/// <summary>
	/// Returns a reversed copy, so [A, B, C] becomes [C, B, A] and the serialized path is left
	/// unchanged.
	/// </summary>
	public Path2D ReturnLocalPath
	{
		get
		{
			// 逆順
			Path2D path = new Path2D(this.gotoLocalPath);
			path.Reverse();
			return path;
		}
	}

	/// <summary>
	/// カートの円が移動し始める座標を返す
	/// </summary>
	/// <returns></returns>
	public override RestoreAvatarParameter GetRestoreAvatarParameter(AvatarControl avatar)
	{
		// 次の目的地以降が、GoToの対象になる
		int idx = this.GotoLocalPath.Count - 1;
		// Restored avatars start at the last goto point converted to world space.
		Vector3 position = transform.TransformPoint(this.GotoLocalPath[idx]);
		return new RestoreAvatarParameter(position, 1);
	}

	public override void Start()
	{
		base.Start();
		// At start the shine is shown only when IsNotice holds.
		Shine(IsNotice());
	}

	public override void OnChangeRankLevel(int beforeRankLevel, int currentRankLevel)
	{
		int requiredLevel = Model.MstFacility.RequiredRankLevel;

		// Shines only when the rank crosses the requirement: required 5, from 4 to 5 shines, while
		// from 5 to 6 does not.
		if (beforeRankLevel < requiredLevel && requiredLevel <= currentRankLevel) { Shine(true); }
	}

	public override bool IsCallChangeRankLevel()
	{
		return true;
	}

	public override void OnTap(bool isHome)
	{
		base.OnTap(isHome);
		if(!isHome) { return; }

		if(!this.Model.IsAvailableRank(IngameController.Instance.User))
		{
			NoticeFieldMessage(FacilityDecorator.LockedMessage(this.Model));
			return;
		}

		// 荷物を受け取れるカートがあるか
		foreach(var cart in shoppingCart)
		{
			if(cart.Model == null) { continue; }
			// Only the first cart with a purchased field product is collected on each tap, and no
			// window opens on that tap.
			if (cart.Model.IsPurchased && cart.HasFieldProduct)
			{
				cart.Collect();
				return;
			}
		}

		// The window is created only while the field is null; the tutorial callback hides the
		// shine, then presents and initializes the window.
		if (window == null)
		{
			SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.ShoppingCartTap, delegate {
				Shine(false);
				window = SingletonBehaviour<UIManager>.Instance.PresentUI<ShoppingCartWindow>();
				window.Initialize(shoppingCart);
			}, true);
		}
	}

	protected override void RestoreWorking()
	{
		base.RestoreWorking();

		ShoppingCartModel[] shoppingCarts = IngameController.Instance.ShoppingCarts;
		if (shoppingCarts == null) { return; }

		// フィールドに並ぶカートを更新
		UpdateFieldCart(shoppingCarts);

		// 買い物中のカートを復元する
		foreach (ShoppingCartModel shoppingCart in shoppingCarts)
		{
			// Only carts that are currently shopping get an avatar re-linked.
			if (!shoppingCart.IsShopping) { continue; }
			AvatarModel avatar = null;
			if(shoppingCart.avatarId != null)
			{
				int avatarId = (int)shoppingCart.avatarId;
				avatar = SingletonBehaviour<AvatarManager>.Instance.FindModelByID(avatarId);
			}
			// When the stored avatar id is missing or unknown, the handoff butler takes the cart.
			if (avatar == null) { avatar = GetHandoffButler(); }
			var cart = GetShoppingCart(shoppingCart.cartNumber);
			LinkAvatar(avatar, cart, true);
		}
	}

	/// <summary>
	/// Layout editing stops every cart's timer, skipping null or missing cart objects.
	/// </summary>
	protected override void RestoreLayoutEdit()
	{
		if(shoppingCart != null)
		{
			foreach(var cart in shoppingCart)
			{
				if(cart == null){ continue; }
				if(cart.gameObject == null){ continue; }
				cart.StopRemainingTimer();
			}
		}
	}

	/// <summary>
	/// 買い物に出す
	/// </summary>
	/// <param name="avatar"></param>
	/// <param name="cart"></param>
	private AvatarControl LinkAvatar(AvatarModel avatar, ShoppingCart cart, bool restore)
	{
		if (avatar == null) { return null; }
		// The cart is recorded before linking, and the cart receives the resulting control.
		cartDict.Add(avatar, cart);

		AvatarControl control = LinkAvatar(avatar, restore, "Shopping", 0f);

		cart.Avatar = control;

		return control;
	}

	protected override AvatarControl LinkAvatar(AvatarModel avatarModel, bool restore, string overrideAnime, float delaySeconds)
	{
		// The avatar appears with no override animation; the given one is applied only when
		// restoring, so newly sent shoppers keep their default animation.
		var asssignedControl = AppearAvatarControl(avatarModel, null, restore, delaySeconds);
		asssignedControl.TileObject = this;
		asssignedControl.Assign(true);
		avatarModel.Assign(global::AvatarModel.AssignType.Work, false);
		if(restore)
		{
			asssignedControl.OverrideAnimation(overrideAnime);
		}
		IngameController.Instance.IngameUIRoot.UpdateAvatarLabel();
		return asssignedControl;
	}

	public override void UnlinkAvatar(AvatarControl control, bool immediate, float delaySeconds)
	{
		// Untracked controls are ignored, so repeat calls do nothing.
		if (!avatarControls.Contains(control)) { return; }
		cartDict.Remove(control.ModelData);
		if(immediate) { LeaveAvatar(control, immediate, delaySeconds); }
		control.Unassign();
		control.ModelData.Unassign();
		control.TileObject = null;
		control.CleaningTransform();
		control.ResetAnimator();
		avatarControls.Remove(control);
		// Clearing the arrival callback stops the one set in OnShoppingReturned from firing again.
		control.onArrivedTarget = null;
		IngameController.Instance.IngameUIRoot.UpdateAvatarLabel();
	}

	/// <summary>
	/// アバターのカートを取得
	/// </summary>
	/// <param name="avatar"></param>
	public ShoppingCart GetAssignedCart(AvatarModel avatar)
	{
		// Null for an avatar without a cart.
		if (!cartDict.ContainsKey(avatar)) { return null; }
		return cartDict[avatar];
	}

	/// <summary>
	/// フィールドにあるカートを更新
	/// </summary>
	/// <param name="carts"></param>
	private void UpdateFieldCart(ShoppingCartModel[] carts)
	{
		if (carts == null) { return; }

		int cartCount = carts.Length;
		// Models bind to cart objects by index: with 3 objects and 2 models, carts 0 and 1 are
		// shown and initialized while cart 2 is hidden; extra models are ignored.
		for (int i = 0; i < shoppingCart.Length; i++)
		{
			var cart = shoppingCart[i];
			if (i < cartCount)
			{
				cart.gameObject.SetActive(true);
				cart.Initialize(this, carts[i]);
			}
			else
			{
				cart.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// エフェクトの出すけす
	/// </summary>
	/// <param name="shine"></param>
	private void Shine(bool shine)
	{
		shinningEffect.SetActive(shine);
	}

	/// <summary>
	/// 表示するかどうか
	/// </summary>
	/// <returns></returns>
	private bool IsNotice()
	{
		UserModel user = IngameController.Instance.User;
		// The notice shows only at home, with the rank unlocked and the ShoppingCartTap tutorial
		// not yet done.
		return SceneContext.IsHome && this.Model.IsAvailableRank(user) && !user.IsDoneSupplementalTutorial(SupplementalTutorialModel.Categories.ShoppingCartTap);
	}


	// --- Cart 代理 ------------------------------------------------------------

	/// <summary>
	/// 買い物開始処理
	/// </summary>
	/// <param name="cart"></param>
	/// <param name="avatar"></param>
	public void OnShoppingStart(ShoppingCart cart, AvatarModel avatar)
	{
		LinkAvatar(avatar, cart, false);
	}

	/// <summary>
	/// 買い物終了
	/// </summary>
	/// <param name="cart"></param>
	/// <param name="direct">受取済の場合はtrue</param>
	public void OnShoppingReturned(ShoppingCart cart, bool direct)
	{
		AvatarControl control = cart.Avatar;
		this.LeaveAvatar(control, false, 0f);
		// When the goods were already received, the avatar is unlinked at once; otherwise it plays
		// ShoppingComplete and is unlinked when it reaches its target.
		if (direct)
		{
			UnlinkAvatar(control,false,0f);
		}
		else
		{
			control.OverrideAnimation("ShoppingComplete");
			control.onArrivedTarget = (c) => 
			{
				UnlinkAvatar(control,false,0f);
			};
		}
	}

	/// <summary>
	/// 受け取らせる
	/// </summary>
	public void OnCollect()
	{
		// An empty sound name plays nothing.
		if (collectionSe != string.Empty) {
			SingletonBehaviour<SoundManager>.Instance.PlaySound (collectionSe, 0);
		}
	}

	/// <summary>
	/// クエスト生産で生成されたアイテムをカートで送り返す際に使用する
	/// </summary>
	public void CartReturnFromOtherTerritory(int[] numbers)
	{
		// The carts are reloaded first, and AddTo ties the subscription to this component's
		// lifetime.
		IngameController.Instance.ReloadShoppingCart()
		.Done(
			(carts) => { CartReturn(numbers, carts); }
		).AddTo(this);
	}

	/// <summary>
	/// カートを移動させる
	/// </summary>
	/// <param name="numbers"></param>
	private void CartReturn(int[] numbers, ShoppingCartModel[] models)
	{
		float delay = 0f;
		// Returns are staggered one second apart: numbers [3, 5, 7] get delays 0, 1 and 2, while
		// an unmatched number is skipped without using up a delay.
		foreach(var n in numbers)
		{
			ShoppingCart cart = GetShoppingCart(n);
			if (cart == null) { continue; }
			// The model is null when the reloaded list has no cart with that number.
			var model = Array.Find(models, m => { return m.cartNumber == cart.Model.cartNumber; });
			StartCoroutine(CartReturnWithDelay(cart, model, delay));
			delay += 1f;
		}
	}

	private IEnumerator CartReturnWithDelay(ShoppingCart cart, ShoppingCartModel model, float delay)
	{
		yield return new WaitForSeconds(delay);
		cart.BoughtFromUser(model);
	}

	private ShoppingCart GetShoppingCart(int number)
	{
		// Carts without a model never match.
		ShoppingCart cart = Array.Find(shoppingCart, c => { return c.Model != null && c.Model.cartNumber == number; });
		return cart;
	}
}

/*
 * A transfer panel that lets one facility be laid out many times along a dragged line. Initialize
 * builds a FacilitiesDragLineGenerator for the facility and an arrow handle placed on it. Touching
 * the arrow and then dragging makes the generator lay dummy facilities from the start tile toward
 * the finger. Dropping places those dummies provisionally and moves the arrow back to the
 * generator's starting target. SetAmountLabel compares stock with what has been placed and shows
 * either the remaining count or the price of the extra facilities. It also sets isBulkSetLimit,
 * which hides the arrows and blocks further arrow drags. OnMoveEnd seals the facilities at once,
 * or first asks through BulkBuyCofimWindow when purchases are planned.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;
using UniLinq;

public class BulkSetTransferUI : TransferUI
{
	[SerializeField] private Prefab BulkSetArrowPrefab;
	[SerializeField] private UILabel amountLabel;
	[SerializeField] private GameObject boxIcon;
	[SerializeField] private GameObject crystalIcon;
	[SerializeField] private GameObject moneyIcon;

	[SerializeField] private Color havingTextColor;
	[SerializeField] private Color buyPlanTextColor;

	/// <summary>
	/// The grid point of generator.startingTarget, taken when a bulk drag starts, is used as the
	/// start of the line in every CreateDummyFacilities call.
	/// </summary>
	private GridUV startUV;
	private BulkSetArrow arrow;
	private FacilitiesDragLineGenerator generator;
	/// <summary>
	/// This is true after Initialize and while the finger is down on the target itself. While it is
	/// set, OnDragStart and OnDragUpdate skip bulk placement, and OnDragEnd skips the bulk drop.
	/// </summary>
	private bool isTargetTouch;
	/// <summary>
	/// This is set only by a touch that starts on the arrow and is cleared on finger up. Bulk drags
	/// require it, and OnMoveEnd returns early while it is set.
	/// </summary>
	private bool isBulkArrowTouch;
	/// <summary>
	/// SetAmountLabel sets this when no more facilities can be placed from stock or bought. It
	/// hides the arrows and blocks arrow touches and bulk drags.
	/// </summary>
	private bool isBulkSetLimit;
	private BulkBuyCofimWindow bulkBuyWindow;
	/// <summary>
	/// This is false from the moment the purchase confirmation opens until five frames after it
	/// disappears. OnMoveCancel ignores calls during that time.
	/// </summary>
	private bool canClose = true;

	public override void Initialize(TransferStrategy strategy)
	{
		base.Initialize(strategy);
		// The generator must exist before SetupArrow runs, because SetupArrow calls
		// SetAmountLabel, which reads the generator's counts.
		generator = new FacilitiesDragLineGenerator(Facility, strategy is TransferShopPurchase);
		SetupArrow(Facility.gameObject.transform);
		isTargetTouch = true;
		SetAmountLabel();
		arrow.SetActiveAllArrow(!isBulkSetLimit);
	}

	protected override void Update()
	{
		// With no generator yet, Initialize has not run, so the base positioning is used.
		if(generator == null)
		{
			base.Update();
			return;
		}

		Vector3 pos;
		// The panel follows the head of the drag line if there is one, otherwise the starting
		// target. The world position goes to the screen through the game camera and then back into
		// UI space through UICamera, with z cleared.
		if(generator.DragHeadFacility != null)
			pos = SingletonBehaviour<IngameCamera>.Instance.Camera.WorldToScreenPoint(generator.DragHeadFacility.transform.position);
		else
			pos = SingletonBehaviour<IngameCamera>.Instance.Camera.WorldToScreenPoint(generator.startingTarget.transform.position);
		pos = UICamera.mainCamera.ScreenToWorldPoint(pos);
		pos.z = 0;
		this.transform.position = pos;
	}

	public void OnDown(FingerDownEvent gesture)
	{
		if(gesture.Selection == null)
			return;

		// A touch counts as a target touch only while nothing has been placed provisionally. After
		// that, touching the target no longer switches back to moving it.
		if(generator.generatedProvisionalCount <= 0 && gesture.Selection == strategy.Target.gameObject)
		{
			isTargetTouch = true;
			isBulkArrowTouch = false;
			grid.gameObject.SetActive(true);
			if(arrow == null)
				return;
			arrow.SetActiveAllArrow(!isBulkSetLimit);

		}else if(gesture.Selection == arrow.gameObject && ! isTargetTouch && ! isBulkSetLimit && Facility.IsPutable())
		{
			// An arrow touch hides the grid and points the arrow from the starting target's screen
			// position toward the finger. It is accepted only when the target is not being
			// touched, the limit is not hit and the facility can be put where it stands.
			grid.gameObject.SetActive(false);
			isBulkArrowTouch = true;
			Vector3 startPos = SingletonBehaviour<IngameCamera>.Instance.Camera.WorldToScreenPoint(generator.startingTarget.transform.position);
			var direction = generator.GetDirection(startPos, gesture.Position);
			arrow.ChangeDirection(direction);
			arrow.SetSortingOrder(32001);
		}
	}

	public void OnUp(FingerUpEvent gesture)
	{
		// Any finger up ends both touch modes and brings back the grid and, unless the limit is
		// hit, the arrows.
		isTargetTouch = false;
		isBulkArrowTouch = false;
		if(arrow == null)
			return;

		grid.gameObject.SetActive(true);
		arrow.SetActiveAllArrow(!isBulkSetLimit);
	}

	protected override void OnDragStart(DragGesture gesture)
	{
		// The facility itself can only be dragged by the base class while no provisional
		// facilities exist.
		if(generator.generatedProvisionalCount <= 0)
			base.OnDragStart(gesture);

		if(arrow == null|| isTargetTouch || isBulkSetLimit || !isBulkArrowTouch)
			return;

		picked = false;
		startUV = generator.startingTarget.GetGridPoint();

		// The camera uses finger-point mode during a bulk drag; OnDragEnd switches it back to
		// WideDrag.
		SingletonBehaviour<IngameCamera>.Instance.ToNormalCamera (NormalCamera.Mode.FingerPoint, true);
		grid.gameObject.SetActive(false);
	}

	protected override void OnDragUpdate(DragGesture gesture)
	{
		if(generator.generatedProvisionalCount <= 0)
		{
			base.OnDragUpdate(gesture);
			// During a plain facility drag, the arrow is kept on the facility.
			if(arrow != null)
				arrow.transform.position = Facility.transform.position;
		}

		if(arrow == null || isTargetTouch || isBulkSetLimit || !isBulkArrowTouch)
			return;

		// The finger is turned into a world position and then into a tile UV. The generator fills
		// the line from startUV to that tile in the chosen direction, and the label is refreshed
		// with isDrag so the dummies being dragged are counted.
		var pos = SingletonBehaviour<IngameCamera>.Instance.Camera.ScreenToWorldPoint(gesture.Position);
		GridUV dragUV = FarmRoot.Territory.Tiles.WorldToUV(pos);
		Vector3 startPos = SingletonBehaviour<IngameCamera>.Instance.Camera.WorldToScreenPoint(generator.startingTarget.transform.position);

		var direction = generator.GetDirection(startPos, gesture.Position);
		arrow.ChangeDirection(direction);
		arrow.SetSortingOrder(32001);
		generator.CreateDummyFacilities(startUV, dragUV, direction);
		SetAmountLabel(true);
	}

	protected override void OnDragEnd(DragGesture gesture)
	{
		base.OnDragEnd(gesture);
		if(arrow == null || isTargetTouch)
			return;

		// On drop, the dragged dummies become provisional placements. The arrow is then
		// re-anchored on the starting target, which also refreshes the label.
		SingletonBehaviour<IngameCamera>.Instance.ToNormalCamera (NormalCamera.Mode.WideDrag, true);
		generator.ProvisionalPutDummyFacilities();
		grid.gameObject.SetActive(true);
		SetupArrow(generator.startingTarget.gameObject.transform);
		if(generator.generatedProvisionalCount > 0)
		{
			// Rotation is turned off once any provisional facility exists.
			rotateButton.gameObject.SetActive(false);
			grid.Reposition ();
		}
	}

	private void SetupArrow(Transform target)
	{
		// The arrow is created once, under FarmRoot rather than under this panel, which is why
		// Close destroys it.
		if(arrow == null)
		{
			arrow = BulkSetArrowPrefab.InstantiateTo<BulkSetArrow>(SingletonBehaviour<FarmRoot>.Instance.transform);
		}
		SetAmountLabel();
		arrow.SetActiveAllArrow(!isBulkSetLimit);
		arrow.transform.position = target.position;
		arrow.SetSortingOrder(32001);
	}

	private void SetAmountLabel(bool isDrag = false)
	{
		// The remaining count is stock minus provisional placements, plus the dummies still being
		// dragged when isDrag is set. In layout editing, the editor's stock list replaces stored
		// facilities, and a shop purchase takes one more off. For example, with 3 in stock, 2
		// provisional and 1 being dragged, the result is 0, or -1 for a shop purchase.
		isBulkSetLimit = false;
		int val = 0;
		if(!isDrag)
			val = Game.User.StoredFacilities.AmountOfFacility(Facility.MstData.Id) - generator.generatedProvisionalCount;
		else
			val = Game.User.StoredFacilities.AmountOfFacility(Facility.MstData.Id) - (generator.generatedProvisionalCount + generator.dragSetCount);

		if(IngameController.Layout.EditTarget != null)
		{
			if(!isDrag)
				val = IngameController.Layout.EditTarget.FindStocks(Facility.MstData.Id).Count - generator.generatedProvisionalCount;
			else
				val = IngameController.Layout.EditTarget.FindStocks(Facility.MstData.Id).Count - (generator.generatedProvisionalCount + generator.dragSetCount);
		}

		if(strategy is TransferShopPurchase)
			val--;

		amountLabel.text = val.ToString();

		boxIcon.SetActive(true);
		crystalIcon.SetActive(false);
		moneyIcon.SetActive(false);
		amountLabel.color = havingTextColor;

		// まとめ買い制限の表示チェック
		if(val <= 0)
		{
			Model.MstShop shop = Model.MstShop.FindByFacilityID(Facility.MstData.Id);

			// The number to buy is the generator's purchase plan, plus one for a shop purchase
			// that is not a rebirth.
			int count = generator.PurchasePlanCount;
			if(strategy is TransferShopPurchase && IngameController.Instance.IngameUIRoot.Shop.CurrentStatus != Shop.Status.Rebirth)
				count++;

			int moneyPrice = ShopDecorator.CalcBulkMoneyPrice(count, shop);
			int crystalPrice = ShopDecorator.CalcBulkCrystalPrice(count, shop);

			// 残数がマイナス以下もしくは足りない場合は消費予定数を表示する
			if(val < 0 && ((Game.User.Money < moneyPrice || (moneyPrice <= 0 && Game.User.Crystal < crystalPrice))))
			{
				if(moneyPrice >= 0)
				{
					moneyIcon.SetActive(true);
					boxIcon.SetActive(false);
					amountLabel.text = moneyPrice.ToString();
				}
				else if(crystalPrice >= 0)
				{
					crystalIcon.SetActive(true);
					boxIcon.SetActive(false);
					amountLabel.text = crystalPrice.ToString();
				}
				isBulkSetLimit = true;
				amountLabel.color = buyPlanTextColor;
				return;
			}

			// Once stock runs out, plow fields can never be bought in bulk.
			if(Facility.MstData.IsPlowField == true)
			{
				isBulkSetLimit = true;
			}
			else if(count <= 0)
			{
				isBulkSetLimit = false;
				// With nothing planned yet, the price of a single unit decides the limit. Money is
				// checked when the money price is positive, crystal when the money price is zero
				// or less and the crystal price is positive.
				moneyPrice = ShopDecorator.CalcBulkMoneyPrice(1, shop);
				crystalPrice = ShopDecorator.CalcBulkCrystalPrice(1, shop);
				//ドラッグが始まるまではお急ぎ設置で、ドラッグ後はまとめ買いで表示されていたため表示条件を整える
				if(moneyPrice > 0 && Game.User.Money < moneyPrice)
				{
					isBulkSetLimit = true;
				}
				if(moneyPrice <= 0 && crystalPrice > 0 && Game.User.Crystal < crystalPrice)
				{
					isBulkSetLimit = true;
				}
			}
			else if(moneyPrice >= 0 && Game.User.Money >= moneyPrice && shop.IsAvailable())
			{
				isBulkSetLimit = false;
				moneyIcon.SetActive(true);
				boxIcon.SetActive(false);
				amountLabel.text = moneyPrice.ToString();
				amountLabel.color = buyPlanTextColor;
			}
			else if(crystalPrice >= 0 && Game.User.Crystal >= crystalPrice && shop.IsAvailable())
			{
				isBulkSetLimit = false;
				crystalIcon.SetActive(true);
				boxIcon.SetActive(false);
				amountLabel.text = crystalPrice.ToString();
				amountLabel.color = buyPlanTextColor;
			}
			else
			{
				isBulkSetLimit = true;
			}
		}
	}

	public override void OnMoveEnd()
	{
		if(isBulkArrowTouch)
			return;

		// With no purchases planned, the placements are sealed without a dialog, and the shop
		// status is not reset.
		if(generator.PurchasePlanCount <= 0)
		{
			SealFacility(false);
			return;
		}
			

		var shop = Model.MstShop.FindByFacilityID(Facility.MstData.Id);
		int count = generator.PurchasePlanCount;
		if(strategy is TransferShopPurchase && IngameController.Instance.IngameUIRoot.Shop.CurrentStatus != Shop.Status.Rebirth)
			count ++;

		int moneyPrice = ShopDecorator.CalcBulkMoneyPrice(count, shop);
		int crystalPrice = ShopDecorator.CalcBulkCrystalPrice(count, shop);

		// The window shows the crystal price when the money price is zero or less. Its money flag
		// depends on the money price being positive.
		int price = (moneyPrice <= 0) ? crystalPrice : moneyPrice;
		bool isOk = false;
		canClose = false;
		bulkBuyWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<BulkBuyCofimWindow>();
		bulkBuyWindow.Initialize(shop, count, price, moneyPrice > 0);
		// Only confirming seals the facilities and resets the shop status. isOk is shared with the
		// disappear handler below.
		bulkBuyWindow.onOK = () =>
		{
			SealFacility(true);
			isOk = true;
		};

		bulkBuyWindow.OnDisappeared = () =>
		{
			// Closing is allowed again five frames after the window goes away. A confirmed shop
			// purchase then closes this panel and reopens the shop.
			Observable.IntervalFrame(5, FrameCountType.Update).First().Subscribe(_ =>
			{ 
				canClose = true;
				if(isOk && strategy is TransferShopPurchase)
				{
					Close();
					IngameController.Instance.IngameUIRoot.Shop.Open(true);
				}
			}).AddTo(this);
		};
	}

	private void SealFacility(bool isResetStatus)
	{
		generator.SealFacilites().Done(_ => 
		{
			// base.OnMoveEnd completes the move except for a non-rebirth shop purchase that still
			// has purchases planned. In that case the shop flow continues through the disappear
			// handler instead.
			if(!(strategy is TransferShopPurchase) || IngameController.Instance.IngameUIRoot.Shop.CurrentStatus == Shop.Status.Rebirth || generator.PurchasePlanCount <= 0)
				base.OnMoveEnd();
			if(strategy is TransferShopPurchase)
				if(isResetStatus)
					IngameController.Instance.IngameUIRoot.Shop.ResetStatus();
			if(bulkBuyWindow != null)
				bulkBuyWindow.Close();
		});
	}

	public override void OnPutBack()
	{
		base.OnPutBack();
		// The base putback runs first, then every generated facility is removed.
		generator.RemoveAll();
	}

	public override void OnMoveCancel()
	{
		// This is ignored while the purchase confirmation is pending.
		if(!canClose)
			return;
		base.OnMoveCancel();
		generator.RemoveAll();
	}

	public override void OnAngleChange()
	{
		base.OnAngleChange();
		// Every generated facility is rotated along with the moved one.
		generator.ChangeAllAngle();
	}

	public override void Close(bool animation)
	{
		base.Close(animation);
		if(arrow != null)
			UnityEngine.Object.Destroy(arrow.gameObject);
	}
}

/*
 * Builds an order board with one board item per serialized prefab, binds each item to the order
 * the OrderBoardManager holds at that index, and reacts to item selection and to the truck and
 * dust box buttons. Selecting an enabled item stores it in selectingItem, shows its detail and
 * enables the buttons; ResetWindow clears all of that again. Shipping locks the UI, hands the
 * manager's completion order to the truck, consumes the required items or costumes, then completes
 * the order (or vends it after a crystal payment) before adding the returned order, scheduling a
 * notification and closing. Initialize must run first, because it stores the truck and creates the
 * items every other member reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

/// <summary>
/// 注文ボードWindow
/// </summary>
public class OrderBoardWindow : WindowUI
{
	/// <summary>
	/// OrderItemPrefabリスト
	/// </summary>
	[SerializeField]
	private List<Prefab> OrderItemPrefabList = new List<Prefab>();

	/// <summary>
	/// リスト配置clipPanel.
	/// </summary>
	[SerializeField]
	private UIGrid uiGrid;

	/// <summary>
	/// 注文の詳細
	/// </summary>
	[SerializeField]
	private OrderBoardDetail orderDetail;

	/// <summary>
	/// dustboxのボタン
	/// </summary>
	[SerializeField]
	private UIButton dustboxButtonObj;

	/// <summary>
	/// トラックのボタン
	/// </summary>
	[SerializeField]
	private UIButton truckButtonObj;

	/// <summary>
	/// ローディングアイコンの位置
	/// </summary>
	[SerializeField]
	private GameObject loadingIconPos;

	/// <summary>
	/// OrderItemを格納するリスト
	/// </summary>
	private List<OrderBoardItem> orderItemList = new List<OrderBoardItem>();

	/// <summary>
	/// トラック
	/// </summary>
	private Truck truck;

	/// <summary>
	/// 選択したアイテム
	/// </summary>
	private OrderBoardItem selectingItem;

	/// <summary>
	/// Truckボタンのインジケーター(tutorial時のみ)
	/// </summary>
	private Indicator truckButtonIndicator;

	/// <summary>
	/// ゴミ箱確認ウィンドウ
	/// </summary>
	private ConfirmWindow dustConfirmWindow;

	/// <summary>
	/// 不足アイテムダイアログ.
	/// </summary>
	private ShortageItemDialog shortageItemDialog;

	/// <summary>
	/// RoyalOrder 最大開放数
	/// </summary>
	private const int RoyalOrderRangeMax = 2;

	/// <summary>
	/// 生成
	/// </summary>
	public void Initialize(Truck truck)
	{
		this.truck = truck;
		//初期状態は非活性
		dustboxButtonObj.isEnabled = false;
		// Both buttons stay disabled until OnSelectItem accepts an enabled order, and ResetWindow
		// disables them again.
		truckButtonObj.isEnabled = false;

		GenarateOrderItems();
	}

	/// <summary>
	/// 注文アイテム生成
	/// </summary>
	private void GenarateOrderItems()
	{
		// Items are initialized one above the window's base depth so they draw over it.
		int depthOffset = BaseDepth + 1;

		// The prefab index is also the order slot index: index 3 yields the name "OrderItem03" and
		// the order from FindOrInitializeByIndex(3).
		for (int orderIndex = 0; orderIndex < OrderItemPrefabList.Count; orderIndex++) {
			OrderBoardItem orderItem = Util.InstantiateTo<OrderBoardItem>(uiGrid.gameObject, (OrderItemPrefabList[orderIndex]));
			orderItem.name = "OrderItem" + string.Format("{0:00}", orderIndex);

			OrderModel order = SingletonBehaviour<OrderBoardManager>.Instance.FindOrInitializeByIndex(orderIndex);
			orderItem.Initialize(order, depthOffset);
			// Every item reports taps back to this window, which decides whether the tap becomes a
			// selection.
			orderItem.onSelect = OnSelectItem;

			orderItemList.Add(orderItem);
		}
		// Repositioning runs once after all children exist, so the grid lays out the full set.
		uiGrid.Reposition();

		if (SingletonBehaviour<TutorialManager>.Instance.InTutorial) {
			// In the tutorial the first RoyalOrderRangeMax items (indices 0 and 1) have their
			// counters stopped and are hidden; GetRange throws if fewer than two prefabs are
			// configured.
			OrderBoardItem[] royalOrders = orderItemList.GetRange(0, RoyalOrderRangeMax).ToArray();
			foreach (OrderBoardItem orderItem in royalOrders) {
				orderItem.StopCounter();
				orderItem.gameObject.SetActive(false);
			}
		}

		if (!SceneContext.IsHome) { return; }
		// Outside the home scene no local notification is scheduled at all.
		GenerateNotification(SingletonBehaviour<OrderBoardManager>.Instance.GetPrincessOrder());
	}

	/// <summary>
	/// トラックボタン
	/// </summary>
	public void OnTruck()
	{
		// 受注してない場合、発送不可
		if (selectingItem == null) return;
		// Disabled orders only get an error window; enabled princess orders are checked against
		// owned costumes, other orders against owned items.
		if (selectingItem.Order.IsEnabled) {
			OrderModel order = selectingItem.Order;
			bool isPossible = order.IsPrincessOrder
								? (order as PrincessOrderModel).IsPossible(Game.User.Costumes)
								: order.IsPossible(Game.User.Items);
			// 発送して注文板から削除
			if (isPossible) {
				DecideTruck(order);
			} else {
				// 発送できない場合、ShortageDialogを表示
				OpenShortageDialog(order);
			}
		} else {
			GenerateErrorWindow();
		}

		// Whatever branch ran, the selection is cleared; DecideTruck and the shortage dialog
		// captured the order itself, so they do not depend on selectingItem afterwards.
		selectingItem.SetActiveToggle(false);
		ResetWindow();
	}

	/// <summary>
	/// ゴミ箱ボタン
	/// </summary>
	public void OnDustBox()
	{
		if (selectingItem == null) return;
		// The confirm window is created only while the field is null, and its OK handler acts on
		// whatever item is selected when the player confirms.
		if (dustConfirmWindow == null) {
			dustConfirmWindow = ConfirmWindow.GenerateYesNo(Localization.Get("OrderBoardWindow.ThrowOrder.Message"), null);
			dustConfirmWindow.onOK = delegate(ConfirmWindow d) {
				selectingItem.ThrowDustBox();
				ResetWindow();
			};
		}
	}

	/// <summary>
	/// 選択したら詳細をアクティブにする
	/// </summary>
	public void OnSelectItem(OrderBoardItem item)
	{
		// A notification is registered for every tapped item, even one that is then rejected as
		// disabled.
		GenerateNotification(item);

		// A princess order in Ready state, or a failed princess order tapped while a princess
		// order is selected, clears the previous selection before the checks below.
		if (IsResetDetail(item)) {
			ResetWindow();
		}

		// 未受注で無効な注文は選択不可
		if (!item.Order.IsEnabled) return;

		selectingItem = item;
		orderDetail.ActiveDetail(selectingItem.Order);

		// トラック選択
		if (selectingItem != null && truck.IsDecidable) {
			truckButtonObj.isEnabled = true;

			// The tutorial indicator is created once, moved under this window and given depth 100
			// to draw above the board.
			if (SingletonBehaviour<TutorialManager>.Instance.InTutorial && truckButtonIndicator == null) {
				truckButtonIndicator = Tutorial.IndicatorFactory.GenerateForUI(truckButtonObj.gameObject, new Vector2(0, 40), Indicator.Direction.Down, false, Indicator.LabelType.Tap);
				Util.Reparent(this.gameObject, truckButtonIndicator.gameObject);
				truckButtonIndicator.BaseDepth = 100;
			}
		}

		// During the tutorial the dust box stays disabled for every selection.
		if (SingletonBehaviour<TutorialManager>.Instance.InTutorial) { return; }
		dustboxButtonObj.isEnabled = true;
	}

	/// <summary>
	/// 詳細領域を初期化するか
	/// </summary>
	/// <returns><c>true</c>, if detail was reset, <c>false</c> otherwise.</returns>
	/// <param name="selectItem">Select item.</param>
	private bool IsResetDetail(OrderBoardItem selectItem)
	{
		// Non-princess orders never force a reset.
		if (!selectItem.Order.IsPrincessOrder) return false;
		PrincessOrderModel princessOrder = (selectItem.Order as PrincessOrderModel);
		if (princessOrder.PrincessOrderState == PrincessOrderModel.States.Ready) return true;
		return (selectingItem != null && selectingItem.Order.IsPrincessOrder && princessOrder.IsFailed);
	}

	/// <summary>
	/// 発送が終了したら解除する
	/// </summary>
	public void OnShipComplete()
	{
		if (selectingItem != null) {
			truckButtonObj.isEnabled = true;
		}
	}

	/// <summary>
	/// 足りないアイテムをプロンプト表示する
	/// </summary>
	/// <param name="selectOrder">Select order.</param>
	private void OpenShortageDialog(OrderModel selectOrder)
	{
		// Only one shortage dialog may be open; princess orders list missing costumes, other
		// orders missing items, and a dialog is generated only when that list is not empty.
		if (shortageItemDialog != null) { return; }
		if (selectOrder.IsPrincessOrder) {
			PrincessOrderModel princessOrder = (selectOrder as PrincessOrderModel);
			var costumeList = princessOrder.GetRequiredCostumeList(Game.User.Costumes);
			if (costumeList.Count > 0 && shortageItemDialog == null) {
				shortageItemDialog = ShortageItemDialog.Generate(
					Localization.Get("ShortageItemDialog.Notice"),
					Localization.Get("OrderBoardWindow.ShortageItemDialog.OK"),
					Localization.Get("OrderBoardWindow.ShortageItemDialog.Cancel"),
					costumeList,
					string.Empty);
			}
		} else {
			Dictionary<ItemModel, int> itemList = selectOrder.GetRequiredItemList(Game.User.Items);
			if (itemList.Count > 0) {
				shortageItemDialog = ShortageItemDialog.Generate(
					Localization.Get("ShortageItemDialog.Notice"),
					Localization.Get("OrderBoardWindow.ShortageItemDialog.OK"),
					Localization.Get("OrderBoardWindow.ShortageItemDialog.Cancel"),
					itemList,
					string.Empty);
			}
		}

		// The crystal callback checks IsEnabled again, because the order may have failed while the
		// dialog was open; a failed order gets an error window whose OK closes the shortage
		// dialog.
		shortageItemDialog.onUseCrystal = (Action<Action<int, Vector3>>)((Action<int, Vector3> applyMethod) => {
			// 開いている間に注文が失敗してるかもしれないので
			if (selectOrder.IsEnabled) {
				UseDiamondTruck(selectOrder, shortageItemDialog.NeedCrystalAmount, applyMethod);
			} else {
				var errorDialog = GenerateErrorWindow();
				errorDialog.onOK = delegate(ConfirmWindow d) {
					if (shortageItemDialog != null)shortageItemDialog.Close();
				};
			}
		});
	}

	/// <summary>
	/// Decideをしたとき
	/// </summary>
	private void DecideTruck(OrderModel order)
	{
		// 他の操作が出来ないように。
		SingletonBehaviour<UIManager>.Instance.Lock();

		// 選択できないように、他のOrderを一度非活性にする。
		foreach (OrderBoardItem orderItem in orderItemList) {
			// Every item is hidden so nothing else can be selected during shipping; the window
			// closes at the end instead of showing them again.
			orderItem.gameObject.SetActive(false);
		}

		OrderModel newOrder = SingletonBehaviour<OrderBoardManager>.Instance.GetCompleteOrder();

		// The rest runs only after the truck has collected the manager's completion order.
		truck.Collect(
			newOrder,
			delegate() {
				if (order.IsPrincessOrder) {
					ForwardOrderCostume(order as PrincessOrderModel);
				} else {
					ForwardOrderItem(order);
				}
				// The same instance is passed as old and new order.
				SingletonBehaviour<OrderBoardManager>.Instance.ChangeOrder(order, order);

				OrderAchieve(order);

				// The UI is unlocked as soon as the completion request finishes, before the
				// destroyed check, so input is restored even if the window is gone.
				order.Complete().Done((model) => {
					SingletonBehaviour<UIManager>.Instance.Unlock();

					LocalNotificationManager.CancelNotification(order.Id);
					// When both old and returned orders are princess orders, the new one takes
					// over the old one's enjoyment.
					if(order.IsPrincessOrder && model.IsPrincessOrder){
						(model as PrincessOrderModel).addAndTakeOverEnjoyment(order as PrincessOrderModel);
					}

					// If the window was destroyed while the request ran, shipping, adding the new
					// order and closing are all skipped.
					if (!AlreadyDestroyed()) {
						OnStartTruck(order);
						SingletonBehaviour<OrderBoardManager>.Instance.AddOrder(model);
						GenerateNotification(model);
						Close();
					}
				});
			}
		);
	}

	/// <summary>
	/// ダイアモンドを利用したとき
	/// </summary>
	/// <param name="needCrystal">Need crystal.</param>
	private void UseDiamondTruck(OrderModel order, int needCrystal, Action<int, Vector3> applyMethod)
	{
		// 他の操作が出来ないように。
		SingletonBehaviour<UIManager>.Instance.Lock();

		// Same sequence as DecideTruck, except that items stay visible and the order is vended;
		// the crystal payment is applied only after success and only while the window still
		// exists.
		OrderModel newOrder = SingletonBehaviour<OrderBoardManager>.Instance.GetCompleteOrder();

		truck.Collect(
			newOrder,
			delegate() {
				if (order.IsPrincessOrder) {
					ForwardOrderCostume(order as PrincessOrderModel);
				} else {
					ForwardOrderItem(order);
				}
				SingletonBehaviour<OrderBoardManager>.Instance.ChangeOrder(order, order);

				OrderAchieve(order);

				order.Vend().Done((model) => {
					SingletonBehaviour<UIManager>.Instance.Unlock();

					LocalNotificationManager.CancelNotification(order.Id);
					if(order.IsPrincessOrder && model.IsPrincessOrder){
						(model as PrincessOrderModel).addAndTakeOverEnjoyment(order as PrincessOrderModel);
					}

					if (!AlreadyDestroyed()) {
						if (applyMethod != null) { applyMethod(needCrystal, Vector3.zero); }
						OnStartTruck(order);
						SingletonBehaviour<OrderBoardManager>.Instance.AddOrder(model);
						GenerateNotification(model);
						Close();
					}
				});
			}
		);
	}

	/// <summary>
	/// 発送開始時の処理
	/// </summary>
	private void OnStartTruck(OrderModel order)
	{
		// In the tutorial the step is completed and field objects are locked except the truck
		// before shipping starts.
		if (SingletonBehaviour<TutorialManager>.Instance.InTutorial) {
			SingletonBehaviour<TutorialManager>.Instance.CompleteOneStep();
			SingletonBehaviour<TutorialManager>.Instance.LockAllFieldObject(truck.gameObject);
		}

		truck.StartShipping(order);
	}

	/// <summary>
	/// Windowの情報をリセットする.
	/// </summary>
	private void ResetWindow()
	{
		// Clears the selection, hides the detail and disables both buttons, returning the window
		// to its state after Initialize.
		selectingItem = null;
		orderDetail.DeactiveDetail();
		dustboxButtonObj.isEnabled = false;
		truckButtonObj.isEnabled = false;
	}

	/// <summary>
	/// 発送アイテムをマスタ更新
	/// </summary>
	private void ForwardOrderItem(OrderModel order)
	{
		// アイテム消費
		foreach (Model.MstOrderItem mstOrderItem in order.Mst.RequiredItems) {
			// Each required item is looked up by master ID and reduced by the required amount; the
			// result of FindByMstID is used without a check.
			ItemModel item = Game.User.Items.FindByMstID(mstOrderItem.MstItemId);
			item.DecreaseAmount(mstOrderItem.Amount);
		}

		// 再注文できるようになる時間をクリア
		order.State = OrderModel.States.Complete;
		// Marking the order complete and clearing EnabledAt removes the time at which it could be
		// ordered again.
		order.EnabledAt = null;
	}

	/// <summary>
	/// 姫用発送アイテムをマスタ更新
	/// </summary>
	private void ForwardOrderCostume(PrincessOrderModel order)
	{
		var costumes = Game.User.Costumes;
		// Each product is deducted by costume, color and amount; the order's own state is not
		// changed here.
		for (int i = 0; i < order.Products.Count; i++) {
			costumes.DecreaseAmount(order.Products[i].MstCostume, order.Products[i].MstCostumeColor, order.Products[i].Amount);
		}
	}

	/// <summary>
	/// 無効注文選択した場合のwindow
	/// </summary>
	/// <returns>The error window.</returns>
	private ConfirmWindow GenerateErrorWindow()
	{
		// Shared by OnTruck and the shortage dialog callback, which attaches its own OK handler to
		// the returned window.
		return ConfirmWindow.GenerateOK(Localization.Get("OrderBoardWindow.NotEnabled.Message"), null);
	}

	/// <summary>
	/// カウンターを止めてから閉じる
	/// </summary>
	/// <param name="animation">If set to <c>true</c> animation.</param>
	public override void Close(bool animation)
	{
		// Every item's counter is stopped before the base class closes the window.
		foreach (OrderBoardItem orderItem in orderItemList) {
			orderItem.StopCounter();
		}
		base.Close(animation);
	}

	protected override void OnAppear()
	{
		// チュートリアル時のインジケーター処理
		if (SingletonBehaviour<TutorialManager>.Instance.InTutorial) {
			// In the tutorial the indicator points at index 2, the first item left visible after
			// the first two are hidden in GenarateOrderItems.
			Tutorial.IndicatorFactory.GenerateForUI(orderItemList[2].gameObject, new Vector2(0, -40), Indicator.Direction.Up, true, Indicator.LabelType.Tap);
		}
		base.OnAppear();
	}

	protected override void WillDisappear()
	{
		if (SingletonBehaviour<TutorialManager>.Instance.InTutorial) {
			// Tutorial indicators are removed before the window disappears, matching the one
			// created in OnAppear.
			Tutorial.IndicatorFactory.RemoveTo(2);
		}

		base.WillDisappear();
	}

	/// <summary>
	/// 注文依頼達成処理
	/// </summary>
	/// <param name="order"></param>
	private void OrderAchieve(OrderModel order)
	{
		// King orders are checked before princess orders; anything else counts as a regular order.
		if (order.IsKingOrder) {
			IngameController.Instance.Achieve(Model.MstAchievement.Categories.CompleteKingOrder);
		} else if (order.IsPrincessOrder) {
			IngameController.Instance.Achieve(Model.MstAchievement.Categories.CompletePrincessOrder);
		} else {
			IngameController.Instance.Achieve(Model.MstAchievement.Categories.CompleteOrder);
		}
	}

	/// <summary>
	/// 通知を登録する.
	/// </summary>
	/// <param name="item">Item.</param>
	private void GenerateNotification(OrderBoardItem item)
	{
		if (item == null) { return; }
		GenerateNotification(item.Order);
	}

	/// <summary>
	/// 通知を登録する.
	/// </summary>
	/// <param name="model">Model.</param>
	private void GenerateNotification(OrderModel model)
	{
		// Only princess orders in the home scene schedule anything; a failed order is notified at
		// RecoverAt, one over today's limit at the start of the next day, and any other state
		// returns without scheduling.
		if (!SceneContext.IsHome) { return;	}
		if (model == null) { return;}
		if (!model.IsPrincessOrder) { return; }
		PrincessOrderModel princessOrder = (model as PrincessOrderModel);
		GameTime remainingTimeDate;
		string message = string.Empty;
		if (princessOrder.IsFailed) {
			message = Localization.Get("PrincessOrder.LimitOver.Notification");
			remainingTimeDate = princessOrder.RecoverAt;
		} else if (princessOrder.IsLimitOverTodayActivate) {
			message = Localization.Get("PrincessOrder.LimitOver.Notification");
			remainingTimeDate = GameTimeHelper.BeginningOfDay(1);
			Debug.LogWarning(remainingTimeDate.ToString());
		} else if (princessOrder.IsEnabled) {
			message = Localization.Get("");
			remainingTimeDate = princessOrder.FailAt.AddHours(-15);
			if (remainingTimeDate < GameTime.Now) { return; }
			return;
		} else {
			return;
		}
		// The delay is the seconds from now to the target, for example a target 90 minutes away
		// gives 5400.
		int interval = (int)(remainingTimeDate - GameTime.Now).TotalSeconds;
		if (Game.User.notification.Check(NotificationModel.Type.PrincessOrder) && 
			!NotificationModel.CheckSilentTime(interval)) {
			// The order ID is the notification key, which lets CancelNotification(order.Id) in the
			// shipping paths remove it.
			LocalNotificationManager.SetNotification(message, interval, model.Id);
		}
	}
}

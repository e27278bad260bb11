/*
 * Board item for the princess order, which treats the inherited order as a PrincessOrderModel
 * throughout. SetReceiveUI, run through UpdateView, chooses one of five layouts: locked below
 * activateRankLevel, failed or recovered, over today's limit, Ready, or Activated. The timer
 * counts toward RecoverAt when failed, toward the start of the next day when Ready, and toward
 * FailAt otherwise, and OnComplete reacts when it ends. Receiving needs the workshop facility to
 * be activated once the rank allows it, and the crystal button recovers the order and swaps the
 * new model into the manager.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UniRx;

/// <summary>
/// 姫依頼Item.
/// </summary>
public class PrincessOrderBoardItem : OrderBoardItem
{
	[SerializeField]
	private UISprite lockImageSprite;

	[SerializeField]
	private GameObject activeOrderGraphic;

	[SerializeField]
	private GameObject executeOrderGraphic;

	[SerializeField]
	private GameObject failedOrderGraphic;

	[SerializeField]
	private UILabel activePercentageLabel;

	[SerializeField]
	private UILabel executeAddPercentageLabel;

	[SerializeField]
	private UILabel failedPercentageLabel;

	[SerializeField]
	private UILabel countLabel;

	[SerializeField]
	private UILabel needCrystalLabel;

	[SerializeField]
	private UILabel rankLabel;

	[SerializeField]
	private Prefab princessTimerPrefab;

	[SerializeField]
	private GameObject activeBadge;

	private OrderBoardRemainingTime princessRemainingTime;

	private void Update()
	{
		// Below the unlock rank the label is hidden, so the per-frame refresh is skipped.
		if (Game.User.Rank.Level < PrincessOrderModel.activateRankLevel) {
			return;
		}
		var theOrder = (order as PrincessOrderModel);
		// While failed, the enjoyment percentage is rewritten every frame.
		if (theOrder.IsFailed) {
			failedPercentageLabel.text = Localization.Format("PrincessOrder.Enjoyment.Parcent", theOrder.CurrentEnjoyment);
		}
	}

	public override void UpdateView()
	{
		SetReceiveUI();
	}

	/// <summary>
	/// ゴミ箱処理
	/// </summary>
	public override void ThrowDustBox()
	{
		// Princess orders cannot be thrown away; the dust box only shows a butler message.
		ButlerMessagePopup.Generate(Localization.Get("OrderBoardItem.ThrowPrincessOrderMessage"), null, null);
	}

	/// <summary>
	/// RemainingTimerの生成
	/// </summary>
	protected override void GenerateRemainingTime(int remainingTimeDepth)
	{
		// The timer view is created only once and reused across state changes.
		if (princessRemainingTime != null) { return; }
		princessRemainingTime = Util.InstantiateTo<OrderBoardRemainingTime>(
											remainingTimePos,
											princessTimerPrefab
										);
	}
	/// <summary>
	/// 拡張クラスのRemainingTimer
	/// </summary>
	protected override void SetRemainingTimer()
	{
		var theOrder = (order as PrincessOrderModel);
		GameTime now = GameTime.Now;
		GameTime remainingTimeDate;
		if (theOrder.IsFailed) {
			remainingTimeDate = theOrder.RecoverAt;
		}else if (theOrder.PrincessOrderState == PrincessOrderModel.States.Ready) {
			remainingTimeDate = GameTimeHelper.BeginningOfDay(1);
		}else{
			remainingTimeDate = theOrder.FailAt;
		}

		// In Ready state the timer is shown only when today's limit is exceeded.
		if (theOrder.PrincessOrderState == PrincessOrderModel.States.Ready && !theOrder.IsLimitOverTodayActivate) {
			princessRemainingTime.gameObject.SetActive(false);
		} else {
			princessRemainingTime.gameObject.SetActive(true);
		}

		// The first call creates the counter and binds OnComplete; later calls only move the
		// existing timer to the new target time.
		if (counter == null) {
			counter = new RemainingCounter();
			princessRemainingTime.Initialize(counter, now, remainingTimeDate, OnComplete);
		} else {
			princessRemainingTime.ResetTimer(now, remainingTimeDate);
		}
	}

	/// <summary>
	/// 所有者の超過負荷継続、復帰タイマー終了
	/// </summary>
	protected override void OnComplete()
	{
		var theOrder = (order as PrincessOrderModel);
		// Any pending notification is cancelled first. A recovered order is replaced by the
		// manager's current princess order, a failed one is reported through onSelect so the
		// window can reset its detail, and in Ready state today's delivered count is reset for the
		// new day.
		LocalNotificationManager.CancelNotification(order.Id);
		if (theOrder.IsRecovered) {
			order = SingletonBehaviour<OrderBoardManager>.Instance.GetPrincessOrder();
		} else if (theOrder.IsFailed) {
			if (onSelect != null) { onSelect(this); }
		} else if (theOrder.PrincessOrderState == PrincessOrderModel.States.Ready) {
			theOrder.resetTodayDeliveredCountInChangeDay();
		}
		UpdateView();
	}

	/// <summary>
	/// 依頼依頼を開始する.
	/// </summary>
	protected override void ReceiveOrder()
	{
		// 服装屋が開放されてない場合は確認ウィンドウを挟む
		if (Game.User.Rank.Level >= PrincessOrderModel.activateRankLevel) {
			// At or above the unlock rank, an inactive workshop facility blocks receiving with a
			// butler message; below that rank this check is skipped.
			if (!SingletonBehaviour<FacilityManager>.Instance.Find(f => f.Category == Model.FacilityCategory.Workshop).Model.activated) {
				AvatarConfirmWindow.GenerateOKAsButler(Localization.Get("PrincessOrder.Confirm.Message.ApparelNotActivated"));
				return;
			}
		}

		var theOrder = (order as PrincessOrderModel);
		// A Ready order needs confirmation: OK activates it, redraws it, starts the apparel
		// tooltip and then runs the base receive; Cancel clears the toggle and reports the item
		// through onSelect.
		if (theOrder.PrincessOrderState == PrincessOrderModel.States.Ready) {
			ConfirmWindow window = ConfirmWindow.GenerateYesNo(Localization.Get("OrderBoardWindow.ReceivePrincessOrder.Message"), null);
			window.onOK = delegate(ConfirmWindow d) {
				theOrder.Activate();
				UpdateView();
				ApparelToolTip.StartPrincessOrder();
				base.ReceiveOrder();
			};
			window.onCancel = delegate(ConfirmWindow d) {
				SetActiveToggle(false);
				if(onSelect != null){onSelect(this);}
			};
		} else if (theOrder.IsEnabled){
			base.ReceiveOrder();
		}
	}

	/// <summary>
	/// いずれかの注文が満たせないので、クリスタルを使って強制的に発送したとき.
	/// </summary>
	protected override void OnDiamondUsed(int needCrystal, System.Action<int, Vector3> applyMethod)
	{
		var theOrder = (order as PrincessOrderModel);
		LocalNotificationManager.CancelNotification(order.Id);

		// 強制発送で所有者負荷が回復する
		PrincessOrderModel.Recover().WithLock(UIManager.LockType.Transparent).Done(
			delegate(PrincessOrderModel newOrder) {
				SingletonBehaviour<OrderBoardManager>.Instance.ChangeOrder(theOrder, newOrder);
				order = newOrder;
				UpdateView();
                applyMethod(needCrystal, Vector3.zero);
			}
		).AddTo(this);
	}

	/// <summary>
	/// SetReceiveUI.
	/// </summary>
	private void SetReceiveUI()
	{
		var theOrder = (order as PrincessOrderModel);
		// 服屋が開放されてない時
		if (Game.User.Rank.Level < PrincessOrderModel.activateRankLevel) {
			DisableView();
			activeOrderGraphic.SetActive(false);
			executeOrderGraphic.SetActive(false);
			failedOrderGraphic.SetActive(false);
			failedPercentageLabel.gameObject.SetActive(false);
			activePercentageLabel.gameObject.SetActive(false);
			countLabel.gameObject.SetActive(false);
			rankLabel.gameObject.SetActive(false);
			executeAddPercentageLabel.gameObject.SetActive(false);
			lockImageSprite.gameObject.SetActive(true);

			activeBadge.SetActive(false);
			princessRemainingTime.gameObject.SetActive(false);
		} else if (theOrder.IsFailed || theOrder.IsRecovered) {
			EnableStandbyView();
			activeOrderGraphic.SetActive(false);
			executeOrderGraphic.SetActive(false);
			failedOrderGraphic.SetActive(true);
			failedPercentageLabel.gameObject.SetActive(true);
			failedPercentageLabel.text = Localization.Format("PrincessOrder.Enjoyment.Parcent", theOrder.CurrentEnjoyment);

			activePercentageLabel.gameObject.SetActive(false);
			needCrystalLabel.text = Game.Config.Price.princessOrderRecoverPrice.ToString();
			countLabel.gameObject.SetActive(false);
			rankLabel.gameObject.SetActive(false);
			executeAddPercentageLabel.gameObject.SetActive(false);
			lockImageSprite.gameObject.SetActive(false);

			activeBadge.SetActive(false);
			SetRemainingTimer();
		} else if (theOrder.IsLimitOverTodayActivate) {
			EnableStandbyView();
			activeOrderGraphic.SetActive(true);
			executeOrderGraphic.SetActive(false);
			failedOrderGraphic.SetActive(false);
			failedPercentageLabel.gameObject.SetActive(false);
			activePercentageLabel.gameObject.SetActive(true);
			activePercentageLabel.text = Localization.Format("PrincessOrder.Enjoyment.Parcent", theOrder.CurrentEnjoyment);

			countLabel.gameObject.SetActive(false);
			rankLabel.gameObject.SetActive(true);
			rankLabel.text = theOrder.GainedRankPoint(Game.User.Rank.Level).ToString();
			executeAddPercentageLabel.gameObject.SetActive(false);
			lockImageSprite.gameObject.SetActive(false);

			activeBadge.SetActive(false);
			SetRemainingTimer();

		} else {
			switch (theOrder.PrincessOrderState) {
				case PrincessOrderModel.States.Ready:
					EnableActiveView();
					activeOrderGraphic.SetActive(true);
					executeOrderGraphic.SetActive(false);
					failedOrderGraphic.SetActive(false);
					failedPercentageLabel.gameObject.SetActive(false);
					activePercentageLabel.gameObject.SetActive(true);
					activePercentageLabel.text = Localization.Format("PrincessOrder.Enjoyment.Parcent", theOrder.CurrentEnjoyment);
					countLabel.gameObject.SetActive(true);
					// Ready shows the remaining count for today, for example a remaining count of
					// 2 formatted into the localized pattern.
					countLabel.text = string.Format(Localization.Get("PrincessOrderItem.CountLabel"), theOrder.TodayRemainCount);
					rankLabel.gameObject.SetActive(true);
					rankLabel.text = theOrder.GainedRankPoint(Game.User.Rank.Level).ToString();
					executeAddPercentageLabel.gameObject.SetActive(false);
					lockImageSprite.gameObject.SetActive(false);

					activeBadge.SetActive(true);
					SetRemainingTimer();
					break;
				case PrincessOrderModel.States.Activated:
					EnableActiveView();
					activeOrderGraphic.SetActive(false);
					executeOrderGraphic.SetActive(true);
					failedOrderGraphic.SetActive(false);
					failedPercentageLabel.gameObject.SetActive(false);
					activePercentageLabel.gameObject.SetActive(false);
					countLabel.gameObject.SetActive(false);
					rankLabel.gameObject.SetActive(true);
					rankLabel.text = theOrder.GainedRankPoint(Game.User.Rank.Level).ToString();
					executeAddPercentageLabel.gameObject.SetActive(true);
					executeAddPercentageLabel.text = Localization.Format("PrincessOrder.Enjoyment.Parcent", theOrder.CurrentEnjoyment);
					lockImageSprite.gameObject.SetActive(false);

					activeBadge.SetActive(false);
					SetRemainingTimer();
					break;
			}
		}
	}

	/// <summary>
	/// アクティブ状態の表示更新.
	/// </summary>
	protected override void EnableActiveView()
	{
		var theOrder = (order as PrincessOrderModel);
		// The check mark appears only for an activated order whose costumes the user already owns.
		checkIcon.SetActive(theOrder.PrincessOrderState == PrincessOrderModel.States.Activated && theOrder.IsPossible(Game.User.Costumes));

		activeGraphic.SetActive(true);
		standbyGraphic.SetActive(false);
		if (lockView != null) { lockView.SetActive(false); }

		// Enabling the collider makes the item tappable again.
		GetComponent<Collider>().enabled = true;
	}

    /// <summary>
    /// クリスタル利用で回復する
    /// </summary>
    public void OnUseCryStalButton()
    {
        // The recovery window opens through a tutorial insert for the crystal-use category, and
        // the price is read from config when that callback runs.
        SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.PrincessOrderUseCrystal, () => {
        	int needCrystal = Game.Config.Price.princessOrderRecoverPrice;
			UseDiamondWindow window = UseDiamondWindow.GenerateYesNo(
				Localization.Get("PrincessOrder.UseDiamondWindow.Message"),
				needCrystal,
				string.Empty);

			window.onUseCrystal = (Action<int, Vector3> applyMethod) => {
				OnDiamondUsed(needCrystal, applyMethod);
			};
        }, true);
    }
}

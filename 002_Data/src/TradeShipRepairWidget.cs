/*
 * Drives trade ship repair. It opens an avatar picker to start a repair or add avatars, shows a
 * remaining-time counter while repairing, and lets crystals finish the repair at once. CreateTimer
 * is called after each successful request. It refreshes the view and watches IsRepairing, so that
 * finishing calls the completion callback passed to Initialize. Initialize must run before
 * anything else.
 */
using UnityEngine;
using UniRx;
using System;
using System.Collections.Generic;
using System.Linq;

public class TradeShipRepairWidget : MonoBehaviour {
	const int MAX_REPAIR_AVATAR = 3;
	
	[SerializeField]
	private Transform remainingTimerWidget;
	[SerializeField]
	private UIButton addAvatarButton;

	RemainingTime remainingTime;

	IDisposable repairSubscription;

	Action onRepairBegin;
	Action onRepairAdd;
	Action onRepairComplete;

	public void Initialize(
		Action onRepairBegin,
		Action onRepairAdd,
		Action onRepairComplete
	) {
		this.onRepairBegin = onRepairBegin;
		this.onRepairAdd = onRepairAdd;
		this.onRepairComplete = onRepairComplete;

		// Expects a RemainingTime component on this same object.
		remainingTime = GetComponent<RemainingTime>();

		CreateTimer();
	}

	public void OnAddAvatarButton() {
		OpenAvatarSelectWindow();
	}

	void OnCrystalUsed(int needCrystal, Action<int, Vector3> applyMethod) {
		TradeManager.RepairController.RepairCompleteWithCrystal()
			.Done(_ => {
				// Without an applyMethod, the success path neither plays the sound nor rebuilds
				// the timer.
				if(applyMethod != null) {
					applyMethod(needCrystal, Vector3.zero);
					SingletonBehaviour<SoundManager>.Instance.PlaySound("se_common_building_end");
					CreateTimer();
				}
			})
			.Conflict(message => {
				remainingTime.CloseDiamondWindow();
				ConfirmWindow.GenerateOK(message);
				// The timer is rebuilt on failure too, so the view matches the unchanged repair
				// state.
				CreateTimer();
			});
	}

	/// <summary>
	/// アバターセレクトウィンドウを開く
	/// </summary>
	public void OpenAvatarSelectWindow() {
		TradeShipModel tradeShip = Game.User.TradeShip;
		int remainCount = tradeShip.repairAssignAvatarCount;

		AvatarCollection workerAvatarCol = SingletonBehaviour<AvatarManager>.Instance.Workers.FindAll(a => a.CanConstruct && a.IsAvailable);
		// Stops before opening the picker when no worker can both construct and is available.
		if (workerAvatarCol.Count == 0) {
			TradeConfirm.GenerateOK(
				Localization.Get("DoesNotHaveAnyWorkableAvatar"),
				AnimationRequest.Avatar.Unskillful()
			);
			return;
		}

		AvatarSelectWindow window = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarSelectWindow>("AvatarSelectWindow");
		
		// The picker's limit is the cap minus repairAssignAvatarCount; with a count of 1, it gets
		// 3 - 1 = 2.
		window.ReceiveSettings(
			Localization.Get("TradeShip.Repair.SelectAvatarTitle"),
			DisplayNumType.None,
			workerAvatarCol, null, MAX_REPAIR_AVATAR - remainCount
		);
		window.SetMaxAvatar(MAX_REPAIR_AVATAR);

		//復元中アバターがいなかった場合
		if (tradeShip.Repair.RepairAvatars.Count == 0) {
			window.onDecide = CreateRepair;
		}
		// 復元中アバターがいた場合
		else {
			window.onDecide = AddRepairAvatars;
		}
	}

	void CreateRepair(List<AvatarModel> avatars) {
		List<int> avatarIds = avatars.Select(d => d.id.Value).ToList();

		TradeManager.RepairController.RepairShip(avatarIds)
			.Done(_ => {
				CreateTimer();
				onRepairBegin();
			});
	}

	void AddRepairAvatars(List<AvatarModel> avatars) {
		List<int> avatarIds = avatars.Select(d => d.id.Value).ToList();

		TradeManager.RepairController.RepairShipAddAvatars(avatarIds)
			.Done(_ => {
				CreateTimer();
				onRepairAdd();
			});
	}

	/// <summary>
	/// Each call replaces the previous IsRepairing subscription, so completion handlers
	/// fire once per repair.
	/// </summary>
	void CreateTimer() {
		TradeShipModel tradeShip = Game.User.TradeShip;
		UpdateView();

		if (repairSubscription != null) {
			repairSubscription.Dispose();
			repairSubscription = null;
		}

		if (tradeShip.IsRepairing.Value) {
			// Fires when IsRepairing turns false, so completion is handled even if it happens
			// later while the widget lives.
			repairSubscription = tradeShip.IsRepairing
				.Where(isRepair => !isRepair)
				.Subscribe(_ => {
					OnRepairComplete();
				})
				.AddTo(this);
		}

		// Handles a repair that is already finishable at the moment the timer is built.
		if (tradeShip.IsRepairCompleteReady) {
			OnRepairComplete();
		}
	}

	void UpdateView() {
		TradeShipModel tradeShip = Game.User.TradeShip;

		// Hides the timer and shows the add button when no repair runs; the counter is then left
		// untouched.
		if (!tradeShip.IsRepairing.Value) {
			remainingTimerWidget.gameObject.SetActive(false);
			addAvatarButton.gameObject.SetActive(true);
			return;
		}

		remainingTimerWidget.gameObject.SetActive(true);

		RemainingCounter remainingCounter = TradeManager.RepairController.RepairCounter;
		remainingTime.Initialize(remainingCounter);
		remainingTime.OnCrystalUsed = OnCrystalUsed;

		//現在情報をみて修復人数上限の0人だったら表示しない。
		if (tradeShip.Repair.RepairAvatars.Count == MAX_REPAIR_AVATAR) {
			// Reached only with exactly 3 assigned avatars; any other count shows the button.
			addAvatarButton.gameObject.SetActive(false);
		} else {
			addAvatarButton.gameObject.SetActive(true);
		}
	}

	void OnRepairComplete() {
		UpdateView();

		// UpdateView runs first, so the widget reflects the ship's current repair state before the
		// callback runs.
		onRepairComplete();
	}
}

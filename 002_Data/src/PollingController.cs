/*
 * Polls the server on a fixed interval and passes each response to facility effects, balloon data,
 * cart returns and popularity. StartPolling runs one check at once and then one every
 * PollingInterval seconds. StopPolling disposes the timer and any pending response handlers
 * together, and OnDestroy calls it so nothing runs after teardown.
 */
using UnityEngine;
using System;
using UniRx;
using Api;

public class PollingController : MonoBehaviour
{
	GameTime lastRequestedAt;
	bool isActive;
	CompositeDisposable disposables;
	Coroutine coroutine;

	int balloonRemainAmount;
	int balloonHelperAmount;

	public void SetRequestTimeNow() {
		lastRequestedAt = GameTime.Now;
	}

	public void StartPolling() {
		// Repeated starts are ignored, so only one timer exists at a time.
		if (isActive) return;

		disposables = new CompositeDisposable ();

		this.Check ();
		Observable.Interval (TimeSpan.FromSeconds (Game.Config.PollingInterval))
			.Subscribe (_ => this.Check ())
			.AddTo (disposables);

		isActive = true;
	}

	public void StopPolling() {
		if (!isActive) return;
		disposables.Dispose ();
		isActive = false;
	}

	[ContextMenu("Check")]
	void Check() {
		// lastRequestedAt is sent, then reset to now as soon as the request goes out rather than
		// when it answers. The next poll therefore covers the time since this request.
		PollingApi.Index(lastRequestedAt)
			.Done(result => {
					// 提案見る
					if (result.proposal)
						ProposalEventCheck();

					// 倒せる成岐の木を見る
					if (result.choppedTreeExist)
						SingletonBehaviour<FacilityManager>.Instance.UpdateChoppers();

		            // バルーン便を見る
					if (result.balloonCargoExists)
						SetActiveBalloonEffect();

	                // お手伝い人数の確認
		            RefreshBalloonSummaryData(result.balloonHelperAmount);

					// 購入カートを見る
					CheckCart(result.purchasedShoppingCartNumbers);
                    
					// キオスクのsoldoutの状態
					UpdateKioskFacilityEffect(result.soldoutKioskProductExist);

					// ユーザの人気度を見る
					IngameController.Instance.UpdateUserPopularity(result.popularity);

					// 称賛掲示板
					SetActiveNurseryPraiseBoardEffect(result.praiseExist);

				})
				.AddTo(disposables);
        
		lastRequestedAt = GameTime.Now;
	}

	void OnDestroy() {
		StopPolling ();
	}

	void ProposalEventCheck() {
		SingletonBehaviour<AvatarEventChecker>.Instance.ReloadAndCheckProposal ();
	}

	/// <summary>
	/// This isActive parameter is the kiosk sold-out flag; it hides the polling field of the same
	/// name.
	/// </summary>
	void UpdateKioskFacilityEffect(bool isActive)
	{
		var kiosk = SingletonBehaviour<FacilityManager>.Instance.Kiosk;
		if (kiosk != null) {
			kiosk.SetActiveEffect(isActive);
		}
	}

	void SetActiveBalloonEffect()
    {
        var balloon = FarmRoot.FixedObjects.GetBalloon();
        if (balloon != null)
        {
            balloon.Shine(true);
        }
    }

	void CheckCart(int[] numbers) {
		// A null or empty number list skips the cart entirely.
		if (numbers != null && numbers.Length > 0) {
			var cart = SingletonBehaviour<FacilityManager>.Instance.ShoppingCart;
			if (cart != null) {
				cart.CartReturnFromOtherTerritory (numbers);
			}
		}
	}

    void RefreshBalloonSummaryData(int helperAmount)
    {
        // This runs on every response, not only when a result flag is set.
        if (BalloonManager.Instance == null) return;
        BalloonManager.Instance.RefreshBalloonModelByPolling(helperAmount);
    }

	void SetActiveNurseryPraiseBoardEffect(bool enable)
	{
		var nursery = SingletonBehaviour<FacilityManager>.Instance.Nursery;
		if (nursery != null) {
			nursery.UpdateEffectPraiseBoard (enable);
		}
	}
}

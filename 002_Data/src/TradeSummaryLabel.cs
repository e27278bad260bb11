/*
 * Drives a home-screen summary of the trade ship's state. Initialize waits until the user's rank
 * category reaches Middle, then Observe subscribes to voyage, reward, repair and trade-mode
 * changes, and each of them funnels into UpdateSummaryLabel. UpdateSummaryLabel picks one of the
 * Set*Label methods, which write the text, the colour and the animator flags. A separate timer
 * chain (ObserveSmooth, CreateSmoothTimer, ObserveEventEnd) runs SmoothAnimation once per voyage
 * event interval while the ship sails. Every subscription is tied to this component through AddTo.
 */
using System;
using System.Collections;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

public class TradeSummaryLabel : MonoBehaviour {

	private const string smoothKey = "isSmooth";
	private const string notifyKey = "isNotify";
	private const string happningKey = "isHappening";

	[SerializeField]
	private GameObject content;
	[SerializeField]
	private Animator summaryAnimator;
	[SerializeField]
	private UILabel mainLabel;
	[SerializeField]
	private UILabel eventLabel;
	[SerializeField]
	private float smoothShowTime = 180;

	private TradeShipModel tradeShip;
	private Color settingColor;
	private Color redColor;
	private System.Action onClicked;

	public void Initialize(TradeShipModel tradeShip, System.Action onClicked) {
		this.tradeShip = tradeShip;

		// The inspector colour is captured before any label changes, so the Set*Label methods can
		// switch back to it after using red.
		settingColor = mainLabel.color;
		redColor = DefaultColor.warningRed;
		this.onClicked = onClicked;
		// Outside the home scene the summary stays hidden and nothing is observed.
		if (SceneContext.IsHome) {
			//サマリを出すタイミング
			if (Game.User.Rank.Category < Model.MstRank.Categories.Middle) {
				content.SetActive(false);
				// Polls every frame until the category equals Middle, then starts observing once
				// because of First.
				Observable.EveryUpdate()
				.Where((x) => Game.User.Rank.Category == Model.MstRank.Categories.Middle)
				.First()
				.Subscribe((x) => {
					Observe();
				})
				.AddTo(this);
			}
			else {
				Observe();
			}
		}
		else {
			content.SetActive(false);
		}

	}

	private void Observe() {
		content.SetActive(true);

		//1秒ごとにサマリ更新
		TradeManager.ShipController.ReactiveIsVoyaging
		.Where((flg) => flg)
		.SelectMany((_) => {
			return AlrezoObservable.EverySecondUntil(tradeShip.Voyage.ArrivalAt)
				.TakeWhile((__) => tradeShip.IsVoyaging);
		})
		.Subscribe((_) => {
			UpdateSummaryLabel();
		})
		.AddTo(this);

		//こっちは作戦の終了処理Callと旅が終わる時に回収する
		TradeManager.ShipController.ReactiveIsVoyaging
		.Where((flg) => !flg)
		.Subscribe((_) => {
			UpdateSummaryLabel();
		})
		.AddTo(this);


		tradeShip.Voyage.ObserveEveryValueChanged(c => c.IsRewardReceived)
		.Subscribe((_) => {
			UpdateSummaryLabel();
		})
		.AddTo(this);

		//修理完了を検知して領地に戻ってきたタイミング
		tradeShip.IsRepairing
		.Subscribe((_) => {
			UpdateSummaryLabel();
		})
		.AddTo(this);

		//アニメーション用
		int interval = Game.Mst.TradeSetting.VoyageEventIntervalMinute;
		TradeManager.ShipController.ReactiveIsVoyaging
		.Skip(1)
		.Where((flg) => flg)
		.Subscribe((_) => {
			CreateSmoothTimer(interval);
		})
		.AddTo(this);
		ObserveSmooth();


		TradeManager.State.IsTradeMode
		.Subscribe((flg) =>
		{
			// Trade mode hides the summary. Leaving it refreshes the label, because updates are
			// ignored while the content is hidden.
			content.SetActive(!flg);
			if (!flg) {
				UpdateSummaryLabel();
			}
		})
		.AddTo(this);

		// Shows the current state at once, without waiting for any stream to emit.
		UpdateSummaryLabel();
	}

	private void UpdateSummaryLabel() {
		// A hidden summary is not updated. The IsTradeMode subscription refreshes it when it is
		// shown again.
		if (!content.activeSelf) return;

		if (!tradeShip.IsVoyaging) {
			SetCityLabel();
			return;
		}
		else {
			if (!tradeShip.Voyage.IsEncounteringEvent) {
				SetVoyagingLabel();
				return;
			}
		}

		TradeShipVoyageEventModel currentEvent = tradeShip.Voyage.CurrentEvent;
		// Abort, Die and Waste share the red "impossible" display. Retire shows its own countdown.
		// Any other category shows a wait or decide countdown.
		switch (currentEvent.category) {
			case VoyageEventCategory.Abort:
			case VoyageEventCategory.Die:
			case VoyageEventCategory.Waste:
				SetVoyageImpossibleLabel();
				break;
			case VoyageEventCategory.Retire:
				SetVoyageRetireLabel();
				break;
			default:
				SetVoyageEventWaitingLabel();
				break;
		}
	}

	// 出発可能表示
	private void SetCityLabel() {
		mainLabel.text = Localization.Get("TradeShip.UserStatusWidget.InCity");
		eventLabel.gameObject.SetActive(true);
		mainLabel.color = settingColor;

		// An unreceived reward raises the notify flag. Otherwise both flags are cleared.
		if (!tradeShip.Voyage.IsRewardReceived) {
			summaryAnimator.SetBool(notifyKey, true);
		}
		else {
			ResetAnimator();
		}

		if (tradeShip.IsHome) {
			eventLabel.text = Localization.Get("TradeShip.UserStatusWidget.IsHome");

			// Repair status replaces the main text only while the ship is home.
			if (tradeShip.IsRepairing.Value)
			{
				mainLabel.text = Localization.Get("TradeShip.UserStatusWidget.Repairing");
			}
		}
		else {
			eventLabel.text = tradeShip.CurrentCity.MstCity.Name;
		}
	}

	// 航海中表示
	private void SetVoyagingLabel() {
		var voyage = tradeShip.Voyage;
		var diffTime = voyage.ArrivalAt - GameTime.Now;
		// Once all events have ended, the countdown is measured against ArrivalAt. Before that,
		// the voyage's own RemainedTimeSeconds is used.
		var time = (voyage.IsEndedAllEvents) ? (int)diffTime.TotalSeconds : voyage.RemainedTimeSeconds;
		mainLabel.text = TradeDecorator.GetTradeTimeText(time);
		mainLabel.color = settingColor;
		eventLabel.text = tradeShip.Voyage.ToCity.Name;
		eventLabel.gameObject.SetActive(true);
		ResetAnimator();
	}

	// 行けない表示
	private void SetVoyageImpossibleLabel() {
		mainLabel.text = Localization.Get("TradeShip.UserStatusWidget.Impossible");
		eventLabel.text = tradeShip.Voyage.ToCity.Name;
		eventLabel.gameObject.SetActive(true);
		mainLabel.color = redColor;

		summaryAnimator.SetBool(happningKey, true);
	}

	// リタイア表示
	private void SetVoyageRetireLabel() {
		int time = (int)tradeShip.Voyage.CurrentEvent.RemainedEndTime.TotalSeconds;
		mainLabel.text = TradeDecorator.GetTradeTimeText(time);
		mainLabel.color = settingColor;
		eventLabel.text = Localization.Get("TradeShip.UserStatusWidget.Retiring");
		eventLabel.gameObject.SetActive(true);
		ResetAnimator();
	}

	// それ以外表示
	private void SetVoyageEventWaitingLabel() {
		int time = 0;
		// A waiting event counts down to its end in the normal colour. Otherwise the captain must
		// decide: the countdown runs to the decide time, in red, with the happening flag set.
		if (tradeShip.Voyage.CurrentEvent.IsWaiting) {
			var remain = tradeShip.Voyage.CurrentEvent.RemainedEndTime;
			time = (int)remain.TotalSeconds;
			eventLabel.text = Localization.Get("TradeShip.UserStatusWidget.Wait");
			mainLabel.color = settingColor;
			eventLabel.gameObject.SetActive(true);
			ResetAnimator();
		}
		else {
			time = (int)tradeShip.Voyage.CurrentEvent.RemainedDecideTime.TotalSeconds;
			eventLabel.text = Localization.Get("TradeShip.UserStatusWidget.CaptainDecide");
			eventLabel.gameObject.SetActive(true);
			mainLabel.color = redColor;

			summaryAnimator.SetBool(happningKey, true);
		}
		mainLabel.text = TradeDecorator.GetTradeTimeText(time);
	}

	private void ResetAnimator() {
		// Animator flags are only cleared while the object is active in the hierarchy.
		if (gameObject.activeInHierarchy) {
			summaryAnimator.SetBool(happningKey, false);
			summaryAnimator.SetBool(notifyKey, false);
		}
	}

	/// <summary>
	/// サマリーのスムーズアニメーションをする時間を監視
	/// </summary>
	private void ObserveSmooth() {
		int interval = Game.Mst.TradeSetting.VoyageEventIntervalMinute;
		if (tradeShip.IsVoyaging) {
			if (tradeShip.Voyage.IsEncounteringEvent) {
				ObserveEventEnd();
			}
			else {
				//次のイベント発生まで待って
				float timerSeconds;
				// With no events, or none encountered, the phase is measured from the voyage
				// start. Otherwise it is measured from the end of the last ended event. For
				// example, with an interval of 30 and 75 minutes elapsed, 75 % 30 = 15, so the
				// timer waits 15 more minutes.
				if (tradeShip.Voyage.VoyageEvents.Count == 0 || tradeShip.Voyage.IsNotEncountEvent) {
					var ellapsedTime = GameTime.Now - tradeShip.Voyage.StartedAt;
					timerSeconds = (float)ellapsedTime.TotalMinutes % interval;
					CreateSmoothTimer(interval - timerSeconds);
				}
				else {
					var lastEvent = tradeShip.Voyage.VoyageEvents.FindLast((e) => e.IsEnded);
					var ellapsedTime = GameTime.Now - lastEvent.EndAt;
					timerSeconds = (float)ellapsedTime.TotalMinutes % interval;
					CreateSmoothTimer(interval - timerSeconds);
				}
			}
		}
	}

	/// <summary>
	/// アニメーションのタイマーを構築
	/// </summary>
	private void CreateSmoothTimer(float timerSeconds) {
		// Ends the chain once the ship is not voyaging or has arrived.
		if (!tradeShip.IsVoyaging || tradeShip.Voyage.IsArrival) {
			return;
		}
		int interval = Game.Mst.TradeSetting.VoyageEventIntervalMinute;
		// The argument is read as minutes through FromMinutes.
		Observable.Timer(System.TimeSpan.FromMinutes(timerSeconds))
		.Subscribe((_) => {
			// An active event hands off to ObserveEventEnd. Otherwise the animation runs and the
			// timer reschedules itself for a full interval, which keeps the chain going.
			if (tradeShip.Voyage.IsEncounteringEvent) {
				ObserveEventEnd();
			}
			else {
				if (gameObject.activeInHierarchy) {
					StartCoroutine(SmoothAnimation());
				}
				CreateSmoothTimer(interval);
			}
		})
		.AddTo(this);
	}

	private void ObserveEventEnd() {
		int interval = Game.Mst.TradeSetting.VoyageEventIntervalMinute;

		//全てのイベント決定を検知して１イベント終了する場合
		Observable.Merge(TradeManager.VoyageController.EventDecide, TradeManager.VoyageController.EventEnd, TradeManager.VoyageController.ForceEventEnd)
		.Where((e) => e.IsEnded).FirstOrDefault()
		.Subscribe((__) => {
			CreateSmoothTimer(interval);
		})
		.AddTo(this);
	}

	/// <summary>
	/// 要項回転
	/// </summary>
	private IEnumerator SmoothAnimation() {
		// Skips the run if a smooth animation is already in progress.
		if (summaryAnimator.GetBool(smoothKey)) yield break;

		summaryAnimator.SetBool(smoothKey, true);

		IObservable<Unit> showTimerObserver = Observable.Timer(System.TimeSpan.FromSeconds(smoothShowTime)).AsUnitObservable().First();
		// The smooth state ends after smoothShowTime seconds, or earlier on the first frame where
		// the happening or notify flag is set.
		IObservable<Unit> animObserver = this.UpdateAsObservable().Where((_) => summaryAnimator.GetBool(happningKey) || summaryAnimator.GetBool(notifyKey)).First();

		yield return Observable.Merge(showTimerObserver, animObserver).FirstOrDefault().ToYieldInstruction().AddTo(this);

		summaryAnimator.SetBool(smoothKey, false);
	}

	public void OnTradeSummaryButton() {
		// The callback runs first, then either a coming-back notice or trade mode.
		if (onClicked != null) onClicked();

		if (FarmRoot.FixedObjects.GetTradeShipHarbor().IsComingBack) {
			string text = Localization.Get("TradeShip.Message.UI.ComingBack");
			TradeConfirm.GenerateOK(text, AnimationRequest.Avatar.Idle(null));
		}
		else {
			TradeManager.LaunchTradeMode();
		}
	}
}

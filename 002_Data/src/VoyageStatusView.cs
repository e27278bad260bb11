/*
 * Shows the trade ship's durability, fuel and remaining voyage time, and switches between the
 * voyaging status block and a text label. Initialize sets the starting state from the current
 * event and voyaging flag. Subscriptions to TradeManager streams then keep the labels and block in
 * sync, and each subscription is tied to this component.
 */
using System;
using UnityEngine;
using UniRx;

public class VoyageStatusView : MonoBehaviour
{
	[SerializeField]
	UILabel durabilityLabel;

	[SerializeField]
	UILabel fuelLabel;

	[SerializeField]
	UILabel remainTimeLabel;

	[SerializeField]
	UILabel textLabel;
	
	[SerializeField]
	GameObject voyagingStatus;
	
	TradeShipModel tradeShip;
	
	public void Initialize()
	{
		tradeShip = Game.User.TradeShip;
		SetDurabilityObserver();
		SetFuelObserver();
		ObserveVoyageTime();

		UpdateDurabilityLabel();
		UpdateFuelLabel();
		UpdateTimeLabel();
		
		// Retire events count as voyaging status; other events show the encounter text. With no
		// event, the block follows IsVoyaging, and the in-city text shows when not voyaging.
		if (tradeShip.Voyage.IsEncounteringEvent) {
			if (tradeShip.Voyage.CurrentEvent.IsRetire) {
				UpdateVoyageStatus(true);
			} else {
				UpdateVoyageStatus(false);
				textLabel.text = Localization.Get("TradeShip.VoyageStatusView.EncountEvent");
			}
		} else {
			UpdateVoyageStatus(tradeShip.IsVoyaging);
			if (!tradeShip.IsVoyaging) {
				textLabel.text = Localization.Get("TradeShip.VoyageStatusView.InCity");
			}
		}
	}

	void SetDurabilityObserver()
	{
		TradeManager.ShipController.ReactiveDurability.Subscribe(_ => UpdateDurabilityLabel()).AddTo(this);
	}

	void SetFuelObserver()
	{
		TradeManager.ShipController.ReactiveFuel.Subscribe(_ => UpdateFuelLabel()).AddTo(this);
	}

	void ObserveVoyageTime()
	{
		// Each start of voyaging begins a ticker bounded by ArrivalAt. It updates the time only
		// while voyaging and either retiring or not encountering an event, so the countdown holds
		// still during a normal encounter.
		TradeManager.ShipController.ReactiveIsVoyaging.Where(flag => flag)
			.Subscribe(
				_ => {
					AlrezoObservable.EverySecondUntil(tradeShip.Voyage.ArrivalAt).Subscribe(
						__ => {
							if (tradeShip.IsRetiring.Value || !tradeShip.Voyage.IsEncounteringEvent) {
								if (tradeShip.IsVoyaging) {
									UpdateTimeLabel();
								}
							}
						}
					).AddTo(this);
				}
			).AddTo(this);
		TradeManager.ShipController.ReactiveIsVoyaging.Subscribe(
			flag => {
				UpdateVoyageStatus(flag);
				if (!flag) {
					textLabel.text = Localization.Get("TradeShip.VoyageStatusView.InCity");
				}
			}
		).AddTo(this);
		TradeManager.VoyageController.CurrentEvent.Where(e => e != null).Subscribe(
			e => {
				if (e.IsRetire) {
					UpdateVoyageStatus(true);
				} else {
					UpdateVoyageStatus(false);
					textLabel.text = Localization.Get("TradeShip.VoyageStatusView.EncountEvent");
				}
			}
		).AddTo(this);
		// An ended decision, an event end or a forced end each bring back the voyaging block.
		TradeManager.VoyageController.EventDecide.Where(e => e.IsEnded).Subscribe(
			_ => UpdateVoyageStatus(true)
		).AddTo(this);
		TradeManager.VoyageController.EventEnd.Subscribe(_ => UpdateVoyageStatus(true)).AddTo(this);
		TradeManager.VoyageController.ForceEventEnd.Subscribe(_ => UpdateVoyageStatus(true)).AddTo(this);
	}

	void UpdateTimeLabel()
	{
		// While retiring, the current event's RemainedEndTime is shown; with no event, the label
		// keeps its old text.
		if (tradeShip.IsRetiring.Value) {
			if (tradeShip.Voyage.CurrentEvent != null) {
				remainTimeLabel.text = TradeDecorator.GetTradeTimeText((int)tradeShip.Voyage.CurrentEvent.RemainedEndTime.TotalSeconds);
			}
		} else {
			TradeShipVoyageModel tradeShipVoyage = tradeShip.Voyage;
			TimeSpan tsp = tradeShipVoyage.ArrivalAt - GameTime.Now;
			// Once all events have ended, the time is ArrivalAt minus now; before that,
			// RemainedTimeSeconds from the voyage model is used.
			int seconds = tradeShipVoyage.IsEndedAllEvents ? (int)tsp.TotalSeconds : tradeShipVoyage.RemainedTimeSeconds;
			remainTimeLabel.text = TradeDecorator.GetTradeTimeText(seconds);
		}
	}

	void UpdateDurabilityLabel()
	{
		durabilityLabel.text = TradeDecorator.StatusDurability(tradeShip);
	}

	void UpdateFuelLabel()
	{
		fuelLabel.text = TradeDecorator.StatusFuel(tradeShip);
	}
	
	void UpdateVoyageStatus(bool isEnabledStatus)
	{
		// The text label and the voyaging block are always shown exclusively of each other.
		textLabel.gameObject.SetActive(!isEnabledStatus);
		voyagingStatus.SetActive(isEnabledStatus);
	}
}

/*
 * Shows the current voyage event on the map. Activate makes the button visible, sets its name by
 * event category and starts a countdown that rewrites the remaining-time label until the event's
 * EndAt or until the button is hidden.
 */
using System;
using UnityEngine;
using UniRx;

public class VoyageEventButton : MonoBehaviour
{
	[SerializeField]
	UILabel eventNameLabel;

	[SerializeField]
	UILabel eventRemainingTimeLabel;

	CompositeDisposable disposer;

	public void Activate(TradeShipVoyageEventModel voyageEvent)
	{
		gameObject.SetActive(true);
		UpdateEventButtonLabel(voyageEvent);
		Debug.Log("eventName" + eventNameLabel.text);

		// Disposing the previous countdown keeps one timer per button when Activate is called
		// again.
		if (disposer != null)
		{
			disposer.Dispose();
		}

		disposer = new CompositeDisposable();
		// Waiting events count down RemainedEndTime, others RemainedDecideTime; after InActivate,
		// TakeWhile ends the stream on the next tick.
		AlrezoObservable.EverySecondUntil(voyageEvent.EndAt)
			.TakeWhile(_ => gameObject.activeSelf)
			.Select(_ => voyageEvent.IsWaiting ? voyageEvent.RemainedEndTime : voyageEvent.RemainedDecideTime)
			.Subscribe(
				span => {
					// The int cast drops fractional seconds.
					eventRemainingTimeLabel.text = GameTimeHelper.GetHHMMSSTimeText((int)span.TotalSeconds);
				}
			)
			.AddTo(this)
			.AddTo(disposer);
	}

	public void InActivate()
	{
		gameObject.SetActive(false);
	}

	void UpdateEventButtonLabel(TradeShipVoyageEventModel voyageEvent)
	{
		switch (voyageEvent.category)
		{
			case VoyageEventCategory.Retire:
				eventNameLabel.text = Localization.Get("TradeShip.EventCategory.Retire");
				break;
			case VoyageEventCategory.AutoFuelCharge:
				eventNameLabel.text = Localization.Get("TradeShip.EventCategory.AutoFuelCharge");
				break;
			// VoyageStart and Retiring share the retire-remaining text; unlisted categories fall
			// to the encounter description with the event name.
			case VoyageEventCategory.VoyageStart:
				eventNameLabel.text = Localization.Get("TradeShip.VoyageEvent.RetireRemaining");
				break;
			case VoyageEventCategory.Retiring:
				eventNameLabel.text = Localization.Get("TradeShip.VoyageEvent.RetireRemaining");
				break;
			default:
				eventNameLabel.text = Localization.Format("TradeShip.VoyageEvent.EncountDescription.Current", voyageEvent.EventName);
				break;
		}
	}
}

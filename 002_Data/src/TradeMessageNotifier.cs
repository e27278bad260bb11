/*
 * Turns trade-ship events into localized notices and queues them on the shared
 * SimpleMessageNotifier under its trade category. Initialize must run first, because it captures
 * the user, the user's trade ship and the notifier instance that every message builder reads.
 * CreateMessage picks a builder by message type. Each builder composes a string from keys under
 * one shared prefix and passes it through AddMessage. DeleteAllTradeMessage clears the queued
 * trade-category notices.
 */
using System;
using UnityEngine;

public class TradeMessageNotifier {
	private const string key = "TradeShip.SimpleMessage.";

	private SimpleMessageNotifier messageNotifier;
	private UserModel user;
	private TradeShipModel tradeShip;

	public void Initialize(UserModel user) {
		this.user = user;
		this.tradeShip = user.TradeShip;
		this.messageNotifier = SingletonBehaviour<SimpleMessageNotifier>.Instance;
	}


	/// <summary>
	/// voyageEvent is read only for EventStart and EventDecide; the other types ignore it. An
	/// EventDecide for an auto-fuel-charge event gets the resume-voyage notice instead of a
	/// decision notice. Any type not listed here throws.
	/// </summary>
	public void CreateMessage(TradeMessageType messageType, TradeShipVoyageEventModel voyageEvent = null) {
		switch (messageType) {
			case TradeMessageType.Arrived:
				CreateArrivedMessage();
				break;
			case TradeMessageType.EventStart:
				CreateEventStartMessage(voyageEvent);
				break;
			case TradeMessageType.EventDecide:
				if (voyageEvent.IsAutoFuelCharge) {
					CreateEventEndMessage();
				} else {
					CreateEventDecideMessage(voyageEvent);
				}
				break;
			case TradeMessageType.EventEnd:
				CreateEventEndMessage();
				break;
			case TradeMessageType.RepairComplete:
				CreateRepairCompleteMessage();
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	/// <summary>
	/// A home arrival passes false to AddMessage, so it is queued with the other flag value than a
	/// city arrival. A city arrival fills the city name from the current city's master data.
	/// </summary>
	private void CreateArrivedMessage() {
		string message = string.Empty;
		if (tradeShip.IsHome) {
			message = Localization.Get(key + "ArrivedHome");
			AddMessage(message, false);
		} else {
			message = Localization.Format(key + "ArrivedCity", tradeShip.CurrentCity.MstCity.Name);
			AddMessage(message);
		}
	}

	private void CreateEventStartMessage(TradeShipVoyageEventModel voyageEvent) {
		if (voyageEvent == null) {
			Debug.LogError("VoyageEventがNullなので、Message出せません");
			return;
		}
		string message = string.Empty;
		// Event, typhoon and pirate encounters share one format key filled with the event name,
		// and they play the bad-happening sound. Each of the five wind levels appends its enum
		// name to a fixed key, for example "TradeShip.SimpleMessage.EncountEvent.WindOfLevel3",
		// and plays no sound. Any other category throws.
		switch (voyageEvent.category) {
			case VoyageEventCategory.Event:
			case VoyageEventCategory.Typhoon:
			case VoyageEventCategory.Pirate:
				message = Localization.Format(key + "EncountEvent", voyageEvent.EventName);
				this.PlayHappeningSound();
				break;
			case VoyageEventCategory.WindOfLevel1:
			case VoyageEventCategory.WindOfLevel2:
			case VoyageEventCategory.WindOfLevel3:
			case VoyageEventCategory.WindOfLevel4:
			case VoyageEventCategory.WindOfLevel5:
				message = Localization.Get(key + "EncountEvent." + voyageEvent.category.ToString());
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
		AddMessage(message);
	}

	private void PlayHappeningSound() => SingletonBehaviour<SoundManager>.Instance.PlaySound("se_trade_badhappening", 1);

	private void CreateEventDecideMessage(TradeShipVoyageEventModel voyageEvent) {
		if (voyageEvent == null) {
			Debug.LogError("VoyageEventがNullなので、Message出せません");
			return;
		}
		string message = string.Empty;

		// The captain's name comes from the user's avatar whose id matches the ship's
		// CaptainAvatarId.
		string playerAvatarName = user.Avatars.Find(avatar => avatar.id == tradeShip.CaptainAvatarId).name;
		string eventName = voyageEvent.EventName;
		string selected = string.Empty;

		// The wording of the choice depends on two things: which side was chosen and whether the
		// event is a pirate. That gives four keys.
		if (voyageEvent.IsPositiveSelected) {
			if (voyageEvent.category == VoyageEventCategory.Pirate) {
				selected = Localization.Get("TradeShip.Selected.Decide.Positive.Pirate");
			} else {
				selected = Localization.Get("TradeShip.Selected.Decide.Positive");
			}
		} else {
			if (voyageEvent.category == VoyageEventCategory.Pirate) {
				selected = Localization.Get("TradeShip.Selected.Decide.Negative.Pirate");
			} else {
				selected = Localization.Get("TradeShip.Selected.Decide.Negative");
			}
		}

		message = Localization.Format(key + "ActionDecide", playerAvatarName, eventName, selected);
		AddMessage(message);
	}

	private void CreateEventEndMessage() {
		string message = Localization.Get(key + "ReVoyage");
		AddMessage(message);
	}

	private void CreateRepairCompleteMessage() {
		string message = Localization.Get(key + "RepairComplete");
		AddMessage(message);
	}

	/// <summary>
	/// Maps willDeleteWindowClosing true to 0 and false to 1 for the notifier call. Every notice
	/// here uses the default pattern.
	/// </summary>
	private void AddMessage(string message, bool willDeleteWindowClosing = true) {
		this.messageNotifier.AddWithTradeCategory(message, willDeleteWindowClosing ? 0 : 1, SimpleMessage.Pattern.Default);
	}

	public void DeleteAllTradeMessage() {
		this.messageNotifier.Delete(SimpleMessageNotifier.Entry.Category.Trade, 0);
	}
}

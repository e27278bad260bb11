/*
 * Tracks the player's slot machine: how many times it was charged, the last charge time and which
 * prizes remain. It binds to the running event from Game.Evt when the ids match. Play, FreePlay
 * and Charge update the local data only after their API promise succeeds.
 */
using System.Collections.Generic;
using System.Linq;
using Api;
using Data;
using UniPromise;

public class SlotMachineModel {
	private Data.SlotMachine data;
	public SlotMachineModel(Data.SlotMachine data) {
		this.data = data;
		// Evt stays null when the ids differ, so ShouldCharge and UpdatePrize need this match.
		if (Game.Evt.slotMachine.id == data.evtSlotMachineId) {
			this.Evt = Game.Evt.slotMachine;
		}
	}

	
	public int ChargeCount { get { return data.chargeCount; } }
	public GameTime? LastChargedAt { get { return data.lastChargedAt; } }
	public List<int> RemainPrizeIds { get { return data.remainPrizeIds; } }
	
	public EvtSlotMachine Evt { get; private set; }
	/// <summary>
	/// Charging is allowed once per calendar day, and always if it was never charged.
	/// </summary>
	public bool CanCharge {
		get {
			return !(LastChargedAt.HasValue) || GameTime.Now.Date > LastChargedAt.Value.Date;
		}
	}

	/// <summary>
	/// Suggests charging when the charges still missing fit within the days left. For example, with
	/// chargeMax 10 and 7 charges, 3 remain; if the event ends in 2 days then 2 + 1 = 3, so it
	/// returns true.
	/// </summary>
	public bool ShouldCharge {
		get {
			if (!ExistsPrize) {
				return false;
			}
			var remain = Evt.chargeMax - ChargeCount;
			return remain <= (Evt.endAt.Date - GameTime.Now.Date).Days + 1;
		}
	}
	public bool CanFreePlay {
		get {
			return ChargeCount >= Game.Evt.slotMachine.chargeMax;
		}
	}
	
	public bool ExistsPrize { get { return RemainPrizeIds.Count > 0; } }
	
	/// <summary>
	/// Drops prizes whose costume pattern the player already holds as a workshop item with a
	/// positive amount. The ids are gathered first because removing from the list during the
	/// foreach would throw.
	/// </summary>
	public void UpdatePrize(ItemCollection items) {
		var workshopItems = items.WorkshopItems();
		var silentDeleteIds = new List<int>();
		foreach (var id in RemainPrizeIds) {
			var prize = Evt.FindPrize(id);
			if (workshopItems.Exists((item) => {return item.mstItemId == prize.mstCostumePatternId && item.amount > 0;})) {
				silentDeleteIds.Add(id);
			}
		}
		foreach (var id in silentDeleteIds) {
			RemainPrizeIds.Remove(id);
		}
	}
	
	public static Promise<SlotMachineModel> Current() {
		return Api.SlotMachineApi.Current().Select(d => new SlotMachineModel(d));
	}
	
	/// <summary>
	/// プレイする。
	/// </summary>
	public Promise<int> Play() {
		return Api.SlotMachineApi.Play(this).Done(evtId => {
			data.remainPrizeIds.Remove(evtId);
		});
	}

	/// <summary>
	/// 無料でプレイする。
	/// </summary>
	public Promise<int> FreePlay() {
		// A free play starts the charge count over from zero.
		return Api.SlotMachineApi.FreePlay(this).Done(evtId => {
			data.chargeCount = 0;
			data.remainPrizeIds.Remove(evtId);
		});
	}

	/// <summary>
	/// 補充する。
	/// </summary>
	public Promise<UniRx.Unit> Charge() {
		// The time is captured before sending, so lastChargedAt records the request time and not
		// the response time.
		var sendTime = GameTime.Now;
		return Api.SlotMachineApi.Charge(this).Done(_ => {
			data.chargeCount += 1;
			data.lastChargedAt = sendTime;
		});
	}
}

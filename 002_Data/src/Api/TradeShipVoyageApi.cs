/*
 * Drives a trade-ship voyage on the server. It creates a voyage, decides event actions, charges
 * fuel, repairs, reads diaries and battle histories, retires, and collects the reward. Each method
 * sends at most a small WWWForm through an inherited ServerApi helper. Most calls resolve with the
 * updated TradeShipVoyage, so callers can replace their copy after each step. Many calls carry a
 * voyage_event_id that names the event being acted on.
 */
using UnityEngine;
using UniRx;
using UniPromise;
using ZaldeTia;
using System.Collections.Generic;
using Data;

namespace Api
{
	public class TradeShipVoyageApi : ServerApi
	{
		static readonly string basePath = "/api/trade_ship/voyage";

		public static Promise<TradeShipVoyageBundle> Create()
		{
			return Post<TradeShipVoyageBundle>(basePath);
		}
		public static Promise<TradeShipVoyage> EventActionDecide(int voyageEventId, VoyageEventSelection selection)
		{
			WWWForm param = new WWWForm();
			param.AddField("voyage_event_id", voyageEventId);
			// The selection enum goes over the wire as its integer value.
			param.AddField("voyage_event_selection", (int)selection);
			return Patch<TradeShipVoyage>(basePath + "/event_action_decide", param);
		}
		/// <summary>
		/// Pays fuel for an event with containers and crystals together. Each container id adds one
		/// repeated "container_ids[]" field, and crystal_amount is sent even when it is zero.
		/// </summary>
		public static Promise<TradeShipVoyage> ChargeFuel(int voyageEventId, List<int> containerIds, int crystalAmount)
		{
			WWWForm param = new WWWForm();
			param.AddField("voyage_event_id", voyageEventId);
			foreach(int id in containerIds)
			{
				param.AddField("container_ids[]", id);
			}
			param.AddField("crystal_amount", crystalAmount);
			return Patch<TradeShipVoyage>(basePath + "/charge_fuel", param);
		}
		public static Promise<TradeShipVoyage> Repair(int voyageEventId, bool withCrystal)
		{
			WWWForm param = new WWWForm();
			param.AddField("voyage_event_id", voyageEventId);
			// with_crystal is sent only as "true". When withCrystal is false the field is left out
			// entirely rather than sent as false.
			if(withCrystal)
			{
				param.AddField("with_crystal", "true");
			}
			return Patch<TradeShipVoyage>(basePath + "/repair",param);
		}
		public static Promise<List<TradeShipVoyageDiary>> Diaries()
		{
			return Get<List<TradeShipVoyageDiary>>(basePath + "/diaries");
		}
		/// <summary>
		/// Passes the event id as form data to a Get call.
		/// </summary>
		public static Promise<List<TradeShipVoyageBattleHistory>> BattleHistories(int voyageEventId)
		{
			WWWForm param = new WWWForm();
			param.AddField("voyage_event_id", voyageEventId);
			return Get<List<TradeShipVoyageBattleHistory>>(basePath + "/battle_histories", param);
		}
		public static Promise<TradeShipVoyageReward> ReceiveReward()
		{
			return Patch<TradeShipVoyageReward>(basePath + "/receive_reward");
		}
		/// <summary>
		/// Retire and RetireFromEvent use the same "/retire" endpoint. The only difference is
		/// whether a voyage_event_id is sent.
		/// </summary>
		public static Promise<TradeShipVoyage> Retire()
		{
			return Patch<TradeShipVoyage>(basePath + "/retire");
		}
		public static Promise<TradeShipVoyage> RetireFromEvent(int voyageEventId)
		{
			WWWForm param = new WWWForm();
			param.AddField("voyage_event_id", voyageEventId);
			return Patch<TradeShipVoyage>(basePath + "/retire", param);
		}
		public static Promise<TradeShipVoyage> EncountNextHappening()
		{
			return Patch<TradeShipVoyage>(basePath + "/encount_next_happening");
		}
		public static Promise<TradeShipVoyage> ReduceWaitingTime(int voyageEventId)
		{
			WWWForm param = new WWWForm();
			param.AddField("voyage_event_id", voyageEventId);
			return Patch<TradeShipVoyage>(basePath + "/reduce_waiting_time", param);
		}

	}
}

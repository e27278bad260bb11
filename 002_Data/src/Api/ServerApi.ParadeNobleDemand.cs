/*
 * Handles the noble's demand: delivering an amount with or without crystals, asking for and
 * cancelling help, and listing friends' deliveries. Deliver and DeliverWithCrystal send the same
 * amount field and differ only in the endpoint. RequestHelp and CancelHelp send no form.
 */
using System.Collections.Generic;

using UnityEngine;
using UniRx;
using UniPromise;
using Data;

namespace Api
{
	/// <summary>
	/// 要求関連用のAPI
	/// </summary>
	public class ParadeNobleDemandApi : ServerApi
	{
		static readonly string basePath = "/api/parade/noble/demand";

		/// <summary>
		/// ごほうびとして指定の数だけ要求量を減らす
		/// </summary>
		public static Promise<Unit> Deliver(int deliverAmount)
		{
			var param = new WWWForm();
			// The amount is sent as given, with no range check in this method, so zero or negative
			// values reach the server unchanged.
			param.AddField("amount", deliverAmount);
			return Patch(basePath + "/deliver", param).AsUnit();
		}

		/// <summary>
		/// クリスタル払いで納品する
		/// </summary>
		public static Promise<Unit> DeliverWithCrystal(int deliverAmount)
		{
			var param = new WWWForm();
			param.AddField("amount", deliverAmount);
			return Patch(basePath + "/deliver_with_crystal", param).AsUnit();
		}

		/// <summary>
		/// お助け中状態にする
		/// アプリ内部的にはステートが変更され 
		/// Oprに今お助け中過ぎていた人数と、次お助けできる時間が返却されます
		/// </summary>
		public static Promise<Unit> RequestHelp()
		{
			return Patch(basePath + "/request_help").AsUnit();
		}

		/// <summary>
		/// お助けをキャンセルする
		/// </summary>
		public static Promise<Unit> CancelHelp()
		{
			return Patch(basePath + "/cancel_help").AsUnit();
		}

		/// <summary>
		/// お助け中の納品物情報を取得
		/// </summary>
		public static Promise<List<ParadeNobleDeliverySummary>> FriendDeliveries()
		{
			// Returns the raw Data summaries as a list, without wrapping them in models.
			return Get<List<ParadeNobleDeliverySummary>>(basePath + "/friend_deliveries");
		}
	}
}

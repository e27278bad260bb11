/*
 * Wraps the order endpoints. Bundle fetches the whole set, and Receive takes all orders with no
 * body. The per-order calls put the order's id in the path and return the updated Order, while
 * Expand sends only a number.
 */
using UnityEngine;
using UniRx;
using UniPromise;
using Data;

namespace Api
{
	public class OrderApi : ServerApi
	{
		static readonly string basePath = "/api/orders";

		/// <summary>
		/// 一覧を取得します
		/// </summary>
		public static Promise<OrderBundle> Bundle()
		{
			return Get<OrderBundle>(basePath);
		}

		/// <summary>
		/// すべての依頼を受け取る
		/// </summary>
		public static Promise<Unit> Receive()
		{
			return Patch(basePath + "/receive").AsUnit();
		}

		/// <summary>
		/// 依頼を達成している場合に達成する
		/// </summary>
		public static Promise<Order> Complete(OrderModel order)
		{
			// Per-order paths take the form basePath/{id}/action, so id 12 gives
			// /api/orders/12/complete. Delete uses basePath/{id} with no action.
			return Patch<Order>(basePath + "/" + order.Id + "/complete");
		}

		/// <summary>
		/// 指定された依頼を削除する
		/// </summary>
		public static Promise<Order> Delete(OrderModel order)
		{
			return Delete<Order>(basePath + "/" + order.Id);
		}

		/// <summary>
		/// 指定された依頼のきせき玉数を減らす
		/// </summary>
		public static Promise<Order> Reduce(OrderModel order)
		{
			return Post<Order>(basePath + "/" + order.Id + "/reduce");
		}

		/// <summary>
		/// 指定された依頼を錬成破棄する
		/// </summary>
		public static Promise<Order> Vend(OrderModel order)
		{
			return Post<Order>(basePath + "/" + order.Id + "/vend");
		}

		public static Promise<Order> Expand(int number)
		{
			// Sends the number as a form field to /expand and returns the Order the server sends
			// back.
			var param = new WWWForm();
			param.AddField("number", number);
			return Patch<Order>(basePath + "/expand", param);
		}
	}
}

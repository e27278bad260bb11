/*
 * A princess order extends Order, so it carries Order's id, state, number, times and master order
 * alongside its own title, activation time, enjoyment, princess-specific state, today's delivery
 * count and products.
 */
namespace Data
{
	using Model;
	using System.Collections.Generic;

	public class PrincessOrder : Order
	{
		/// <summary>王女が直接渡したクエストの依頼タイトル</summary>
		public string title;

		/// <summary>クエストの開始時間</summary>
		public GameTime? activatedAt;

		/// <summary>王女クエストの納品数</summary>
		public int enjoyment;

		/// <summary>王女クエストの納品状態</summary>
		public PrincessOrderModel.States princessOrderState;

		/// <summary>本日の納品数</summary>
		public int todayDeliveredCount;

		/// <summary>王女クエスト納品アイテム</summary>
		public List<PrincessOrderProduct> products;
	}
}

/*
 * Creates one product element per request of the given order inside the grid, then repositions the
 * grid once all are added.
 */
using UnityEngine;

/// <summary>
/// 貿易船引き渡し画面の納品物リスト
/// </summary>
public class TradeShipCityOrderProductWidget : MonoBehaviour {

	[SerializeField] UIGrid productGrid;
	[SerializeField] Prefab elementPrefab;

	public void Initialize(Model.MstCityOrder mstCityOrder) {
		foreach (var request in mstCityOrder.Requests) {
			var item = elementPrefab.InstantiateTo<TradeShipCityOrderProductElement>(productGrid.transform);
			item.Initialize(request);
		}

		productGrid.Reposition();
	}
}

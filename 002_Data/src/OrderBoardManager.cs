/*
 * Singleton that owns the order collection: it is built from the given models, padded with
 * AddEmptyOrders, and replaced whole when the index is reloaded through OrderModel.Bundle. The
 * other methods forward to the collection, and GenerateTruck creates the delivery truck, showing
 * it only once the tutorial allows.
 */
using UniLinq;
using UnityEngine;
using System.Collections.Generic;
using UniRx;

public class OrderBoardManager : SingletonBehaviour<OrderBoardManager>
{
    [SerializeField] private Prefab truckPrefab;

	OrderCollection orderCollection;

	public bool IsInitialized { get { return (orderCollection != null); } }

	public void Initialize(List<OrderModel> models)
	{
		this.orderCollection = new OrderCollection(models);
		this.orderCollection.AddEmptyOrders();
	}

	public Truck GenerateTruck()
	{
		var truck			= SingletonBehaviour<FarmRoot>.Instance.Instantiate<Truck>(this.truckPrefab);
		// The truck is always instantiated, but during the tutorial up to InitializeStep1 it is
		// returned inactive and without an order.
		if(!this.IsTutorialTruckAppear())
		{
			truck.gameObject.SetActive(false);
		}
		else
		{
			var model = SingletonBehaviour<OrderBoardManager>.Instance.GetCompleteOrder();
			truck.Initialize(model);
		}
		return truck;
	}

	public UniPromise.Promise<List<OrderModel>> ReloadIndex()
	{
		return OrderModel.Bundle(Game.User).Done((List<OrderModel> newOrders) => {
			// The old collection is cleared, then a fresh one is built and padded with empty
			// orders, as in Initialize.
			this.orderCollection.Clear();
			this.orderCollection = new OrderCollection(newOrders);
			this.orderCollection.AddEmptyOrders();
		});
	}

	public void RankUpReload()
	{
		StartCoroutine(this.ReloadRoutine());
	}

	private System.Collections.IEnumerator ReloadRoutine()
	{
		// ランクアップ演出が終わるタイミングが微妙に分からないので敢えてダイレクトにWaitする。
		yield return new UnityEngine.WaitForSeconds(2f);

		// The returned promise is not kept, so nothing waits on this reload.
		this.ReloadIndex();
	}

	public void AddOrder(OrderModel order)
	{
		orderCollection.Add(order);
	}

	public void RemoveOrder(OrderModel order)
	{
		orderCollection.Remove(order);
	}

	public OrderModel FindOrInitializeByIndex(int index)
	{
		return orderCollection.FindOrInitializeByIndex(index);
	}

	public OrderModel GetCompleteOrder()
	{
		return orderCollection.GetCompleteOrder();
	}

	public void ChangeOrder(OrderModel beforeOrder, OrderModel newOrder)
	{
		this.orderCollection.Remove(beforeOrder);
		this.orderCollection.Add(newOrder);
	}

	public OrderModel GetKingOrder()
	{
		return this.orderCollection.GetKingOrder();
	}

	public PrincessOrderModel GetPrincessOrder()
	{
		return this.orderCollection.GetPrincessOrder();
	}

	private bool IsTutorialTruckAppear()
	{
		var tutorialState = IngameController.Instance.User.TutorialState;
		// True outside the tutorial, or once the tutorial state's numeric value is past
		// InitializeStep1.
		return !SingletonBehaviour<TutorialManager>.Instance.InTutorial ||
			(int)TutorialStates.InitializeStep1 < (int)tutorialState;
	}
}

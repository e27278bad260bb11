/*
 * Runs an order through idle, ship, arrived and collected states, shown through an Animator
 * integer parameter. StartShipping fills two parallel cargo lists. After a half-second coroutine
 * delay, one product icon falls at a time, and each icon's callback launches the next until the
 * lists empty and the state is applied. Collect accepts a finished order only while arrived,
 * removes it from the order board and grants rewards. Back renderers are excluded from the shared
 * array and get their own order, recomputed every LateUpdate.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine.UI;
using UniRx;
using UniLinq;

public class Truck : FieldObject {
	
	[SerializeField] string itemSE = "se_common_notice";
	[SerializeField] string truckMoveSE = "se_req_roof rack_move";
	[SerializeField] Animator trunkAnimator;
	[SerializeField] Transform animRoot;
	[SerializeField, ReadOnly] protected int backSortingOrder;
	/// <summary>
	/// Parallel to cargoItemAmounts: entry i of each list describes the same product.
	/// </summary>
	List<string> cargoImagePaths = new List<string>();
	List<int> cargoItemAmounts = new List<int>();
	[SerializeField] List<Transform> centerTransforms;

	[SerializeField] List<Transform> backTransforms;
	[SerializeField] List<SpriteRenderer> backRenderers;

	ActionStateType actionState;
	public ActionStateType ActionState {
		get { return actionState; }
	}
	/// <summary>
	/// False while shipping or in the Tutorial state.
	/// </summary>
	public bool IsDecidable {
		get { return ActionState == ActionStateType.Idle || ActionState == ActionStateType.Arrived || ActionState == ActionStateType.Collected; }
	}

	/// <summary>
	/// Leaves out backRenderers so the base order logic never writes them. SetOrderInLayer sets
	/// them separately.
	/// </summary>
	protected override void InitRender () {
		var temps = new List<SpriteRenderer>();
		var allRenderers = base.gameObject.GetComponentsInChildren<SpriteRenderer>(true);
		foreach(var r in allRenderers) {
			if(backRenderers.Contains(r)){
				continue;
			}
			temps.Add(r);
		}
		renderers = temps.ToArray();
		sortingOrder = -28000;
		backSortingOrder = -28000;
	}

	void LateUpdate () {
		UpdateOrders ();
	}

	public System.Action onTap;
	public override void OnTap (bool isHome) {
		base.OnTap (isHome);
		if(!isHome) {
			return;
		}
		if(onTap != null) {
			onTap();
		}
	}

	/// <summary>
	/// A pending finished order starts the truck in Arrived, otherwise in Idle. Both go through the
	/// delayed coroutine.
	/// </summary>
	public void Initialize(OrderModel completeOrder) {
		if(completeOrder == null) {
			ExecuteAction(ActionStateType.Idle);
		} else {
			ExecuteAction(ActionStateType.Arrived);
		}
	}

	public void StartShipping(OrderModel order) {
		if(order.IsPrincessOrder) {
			PrincessOrderModel prinecessOrder = order as PrincessOrderModel;
			for(int i = 0; i < prinecessOrder.Products.Count; i++) {
				var color = Game.Mst.CostumeColors.FetchById(prinecessOrder.Products[i].MstCostumeColor.Id);
				cargoImagePaths.Add(prinecessOrder.Products[i].MstCostume.ThumbnailPath(color));
				cargoItemAmounts.Add(prinecessOrder.Products[i].Amount);
			}
		} else {
			foreach(var item in order.Mst.RequiredItems) {
				var mstItem = Model.MstItem.FindById(item.MstItemId);
				cargoImagePaths.Add(mstItem.ImagePath);
				cargoItemAmounts.Add(item.Amount);
			}
		}
		ExecuteAction(ActionStateType.Ship);
	}

	/// <summary>
	/// Sets the state and plays the clip at once, without the coroutine delay or the State
	/// parameter.
	/// </summary>
	public void ForceChangeAction(ActionStateType setActionType, string playAnimationName) {
		trunkAnimator.Play(playAnimationName);
		actionState = setActionType;
	}

	/// <summary>
	/// Without an order, or outside Arrived, only the callback runs. Otherwise the state becomes
	/// Collected right away rather than inside the asynchronous Done callbacks.
	/// </summary>
	public void Collect(OrderModel completeOrder, System.Action callBack = null) {
		var isArrived = ActionState == ActionStateType.Arrived;
		if(completeOrder == null || !isArrived) {
			if(callBack != null) {
				callBack();
			}
			return;
		}
		
		if(completeOrder.IsPrincessOrder) {
			PrincessOrderModel.Reward().Done(
				reward => {
					SingletonBehaviour<OrderBoardManager>.Instance.RemoveOrder(completeOrder);
					var prinecessInfo = SingletonBehaviour<OrderBoardManager>.Instance.GetPrincessOrder();
					prinecessInfo.Enjoyment = reward.Enjoyment;
					var screenPoint = SingletonBehaviour<IconLauncher>.Instance.WorldToUIPoint(transform);
					IngameController.Instance.AddRankPoint(reward.RankPoint, screenPoint, IconLauncher.Type.Homing);
					if(callBack != null) {
						callBack();
					}
				}
			);
		} else {
			OrderModel.Receive().Done(
				_ => {
					SingletonBehaviour<OrderBoardManager>.Instance.RemoveOrder(completeOrder);
					if(callBack != null) {
						callBack();
					}
				}
			);
			// Plain-order rewards are granted here, outside the Done callback. Princess rewards
			// come only from the reward result.
			GainReward(completeOrder);
		}
		ExecuteAction(ActionStateType.Collected);
		if (SingletonBehaviour<TutorialManager>.Instance.InTutorial)
		{
			SingletonBehaviour<TutorialManager>.Instance.CompleteOneStep();
		}
	}

	public System.Action onShipComplete;
	public void ShipComplete()
	{
		ChangeTrucAnimation(ActionStateType.Arrived);
		if(onShipComplete != null) {
			onShipComplete();
		}
	}

	public override Vector3 GroundPoint {
		get {
			var t = centerTransforms.Find(tr => tr.gameObject.activeInHierarchy);
			return t != null ? t.position : this.transform.position;
		}
	}
	Vector3 GroundBackPoint {
		get {
			var t = backTransforms.Find(tr => tr.gameObject.activeInHierarchy);
			return t != null ? t.position : this.transform.position;
		}
	}

	/// <summary>
	/// The back order is recomputed on every call, so a change at the back point alone still
	/// updates the back renderers. Children get the front order.
	/// </summary>
	public override void SetOrderInLayer (int order) {
		var backOrder = OrderInLayerManager.CalculateOrderInLayer(GroundBackPoint);
		if(sortingOrder == order && backSortingOrder == backOrder) {
			return;
		}
		sortingOrder = order;
		backSortingOrder = backOrder;
		SetSortingLayer();
		foreach(var r in renderers) {
			r.sortingOrder = sortingOrder;
		}
		foreach(var r in backRenderers) {
			r.sortingOrder = this.backSortingOrder;
		}
		foreach(var child in children) {
			if(child != null) {
				child.SetOrderInLayer(sortingOrder);
			} else {
				Debug.LogWarning("Child is null!");
			}
		}
	}

	void ExecuteAction (ActionStateType type) {
		actionState = type;
		StartCoroutine(TruckAnimation(type));
	}

	/// <summary>
	/// Each active campaign flag passes its base value through the matching Game.Evt converter.
	/// Money is added even at zero, while icons and gains appear only for positive values.
	/// </summary>
	void GainReward (OrderModel completeOrder) {
		var user = Game.User;
		var screenPoint = SingletonBehaviour<IconLauncher>.Instance.WorldToUIPoint(this.transform);
		var goldPoint = completeOrder.Mst.Money;
		var expPoint = completeOrder.Mst.ExpPoint;
		var rankPoint = completeOrder.Mst.RankPoint;

		if(completeOrder.IsKingOrder && Game.Evt.IsKingOrderFever) {
			rankPoint = Game.Evt.GetCampaignRankPoint(rankPoint);
		}
		if(Game.Evt.IsOrderFever) {
			goldPoint = Game.Evt.GetCampaignMoney(goldPoint);
		}
		if(Game.Evt.IsExpOrderFever) {
			expPoint = Game.Evt.GetCampaignExpPoint(expPoint);
		}
		user.Money += goldPoint;
		if(goldPoint > 0) {
			SingletonBehaviour<IconLauncher>.Instance.CreateHomingMoneyIcon(screenPoint, goldPoint);
		}
		if(expPoint > 0) {
			IngameController.Instance.AddExp(expPoint, screenPoint, IconLauncher.Type.Homing);
		}
		if(rankPoint > 0) {
			IngameController.Instance.AddRankPoint(rankPoint, screenPoint, IconLauncher.Type.Homing);
		}
	}

	/// <summary>
	/// The 0.5 second wait delays every ExecuteAction state change. For Ship, the icon chain
	/// applies the state instead.
	/// </summary>
	IEnumerator TruckAnimation(ActionStateType type) {

		yield return new WaitForSeconds(0.5f);

		if(type == ActionStateType.Ship) {
			CreateFallIcon(0, type);
		}
		else {
			ChangeTrucAnimation(type);
		}
	}

	/// <summary>
	/// With two cargo entries, indexes 0 and 1 each spawn an icon whose completion calls the next
	/// index, and index 2 clears the lists and applies the state. Amounts are shown negated.
	/// </summary>
	private void CreateFallIcon(int index, ActionStateType type) {
		if(cargoImagePaths.Count > index) {
			var screenPoint = SingletonBehaviour<IconLauncher>.Instance.WorldToUIPoint(this.transform);
			SingletonBehaviour<SoundManager>.Instance.PlaySound(itemSE, 0);
			SingletonBehaviour<IconLauncher>.Instance.CreateFallProductIcon(screenPoint, -cargoItemAmounts[index], cargoImagePaths[index], ()=> {
				CreateFallIcon(index + 1, type);
			});
		} else {
			cargoImagePaths.Clear();
			cargoItemAmounts.Clear();
			ChangeTrucAnimation(type);
			// Compared after ChangeTrucAnimation assigned it, so the move sound plays only for
			// Ship.
			if(actionState == ActionStateType.Ship) {
				SingletonBehaviour<SoundManager>.Instance.PlaySound(truckMoveSE, 0);
			}
		}
	}

	private void ChangeTrucAnimation(ActionStateType stateType) {
		actionState = stateType;
		// The enum value is the Animator's State integer, so renumbering ActionStateType changes
		// which animator state is selected.
		trunkAnimator.SetInteger("State", (int)actionState);
	}

	public enum ActionStateType {
		Idle = 0,
		Ship = 1,
		Arrived = 2,
		Collected = 3,
		Tutorial = 4
	}
}

/*
 * Places the player's trade ship on the field. Initialize instantiates the ship prefab for a
 * grade, binds it to the model, and fits the tap collider and the full-durability effect to the
 * ship's pivot. UpdateTradeShip then plays the come-back when the ship is at home and the
 * departure otherwise. The collider and effect stay off while the ship is away or moving, and come
 * back on once it idles at home. Taps are forwarded to the listener passed to Initialize.
 */
using System;
using UnityEngine;
using UniRx;
using System.Linq;

public class TradeShipFieldObject : FieldObject {
	public Transform PivotCenter { get { return this.shipBehaviour.PivotCenter; } }
	public Transform BehaviourTransform { get { return this.shipBehaviour.transform; } }
	public bool IsComingBack { get { return this.shipBehaviour.IsComingBack; } }

	[SerializeField] private GameObject maxDurabilityEffect;
	[SerializeField] private CircleCollider2D circleCollider;

	private Action<bool> onTapListener;

	private TradeShipModel tradeShip;
	private TradeShipBehaviour shipBehaviour;

	public void Initialize(int shipGrade, TradeShipModel tradeShip, Action<bool> onTapListener) {
		this.tradeShip = tradeShip;
		this.onTapListener = onTapListener;

		Prefab shipPrefab = TradeShipResources.Instance.GetMyShipWithGrade(shipGrade);
		this.shipBehaviour = shipPrefab.InstantiateTo<TradeShipBehaviour>(this.transform);
		this.shipBehaviour.InitializeField();
		this.shipBehaviour.BindModel(tradeShip);
		this.maxDurabilityEffect.transform.localPosition = this.PivotCenter.localPosition;
		// The collider offset is the pivot's position in the ship's local space; the radius comes
		// from the ship prefab.
		this.circleCollider.offset = this.shipBehaviour.transform.InverseTransformPoint(this.shipBehaviour.PivotCenter.position);
		this.circleCollider.radius = this.shipBehaviour.ColliderRadius;

		this.InitRender();
		this.UpdateOrders();
		// The first placement is immediate, so no animation or departure sound plays.
		this.UpdateTradeShip(immediate: true);
	}

	public override void OnTap(bool isHome) {
		base.OnTap(isHome);
		if (this.onTapListener != null) {
			this.onTapListener(isHome);
		}
	}

	public void UpdateTradeShip(bool immediate) {
		if (this.tradeShip.IsHome) {
			this.ComeBack(immediate);
		}
		else {
			// 海での航海中の移動は一瞬
			if (!this.tradeShip.Voyage.FromCity.IsHome || !this.tradeShip.IsVoyaging) {
				// Only a voyage that started from home and is still in progress animates. For
				// example, a ship sailing between two foreign cities is moved immediately and
				// plays no sound.
				immediate = true;
			}
			this.Departure(immediate);
		}
	}

	private void Departure(bool immediate) {
		this.shipBehaviour.PlayDepartureAnimation(immediate);
		this.circleCollider.SetEnabled(false);
		this.maxDurabilityEffect.SetActive(false);

		if (!immediate) {
			SingletonBehaviour<SoundManager>.Instance.PlaySound("se_etc_ship_departure", 0);
		}
	}

	private void ComeBack(bool immediate) {
		// An immediate come-back keeps the collider enabled. onExit enables it in both cases, and
		// shows the effect only at full durability, such as 100 of 100.
		if(!immediate) this.circleCollider.SetEnabled(false);
		this.maxDurabilityEffect.SetActive(false);
		this.shipBehaviour.PlayComeBackAnimation(immediate,
			onExit: () => {
				this.circleCollider.SetEnabled(true);
				bool isDurabilityMax = this.tradeShip.CurrentDurability >= this.tradeShip.MaxDurability;
				this.maxDurabilityEffect.SetActive(isDurabilityMax);
			});
	}

	/// <summary>
	/// Moves every renderer except background sprites to the FacilityGround layer before the base
	/// class applies its sorting.
	/// </summary>
	protected override void SetSortingLayer() {
		foreach (SpriteRenderer renderer in this.renderers) {
			if (this.bgSprites.Contains(renderer)) {
				continue;
			}
			renderer.sortingLayerName = "FacilityGround";
		}
		base.SetSortingLayer();
	}
}

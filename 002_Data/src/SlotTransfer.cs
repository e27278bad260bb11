/*
 * Moves a stock slot being bought under the player's finger and, on release, drops it onto the
 * farm facility beneath it. Initialize starts the drop and switches the camera to finger-point
 * mode. Update then polls raw fingers until a drag gesture takes over, and either path ends in
 * DropToField, which buys, cancels or warns and then destroys this object.
 */
using UniRx;
using UnityEngine;

public class SlotTransfer : MonoBehaviour
{
	private StockSlot slot;
	private Model.MstShop mstShop;
	private Shop shop;

	private bool fingerGuestureControl;

	public void Initialize(StockSlot slot, Shop shop, Model.MstShop mstShop, Vector3 dropPosition)
	{
		this.slot = slot;
		this.shop = shop;
		this.mstShop = mstShop;

		this.slot.DropStart();
		SingletonBehaviour<IngameCamera>.Instance.ToNormalCamera(NormalCamera.Mode.FingerPoint, true);
		UpdatePosition(dropPosition);
	}

	private void Update()
	{
		// Raw polling runs only until a drag gesture starts; after that, OnDrag drives movement
		// and the drop.
		if (!fingerGuestureControl)
		{
			FGInputProvider provider = FingerGestures.Instance.InputProvider;

			bool isDown = false;
			Vector2 point = Vector2.zero;
			int count = 0;
			for (int i = 0; i < provider.MaxSimultaneousFingers; i++)
			{
				bool down;
				Vector2 thisPoint;
				provider.GetInputState(i, out down, out thisPoint);
				if (down)
				{
					isDown = true;
					point += thisPoint;
					count++;
				}
			}

			if (isDown)
			{
				// Several fingers are averaged: fingers at (100, 200) and (300, 400) place the
				// slot at (200, 300) on screen before conversion.
				Vector2 pos = point / count;
				Vector3 worldPos = SingletonBehaviour<IngameCamera>.Instance.Camera.ScreenToWorldPoint(pos);
				UpdatePosition(worldPos);
			}
			else
			{
				// With no finger down, the slot is dropped on whatever facility owns the tile
				// under it, or on nothing.
				var uv = FarmRoot.Territory.Tiles.WorldToUV(slot.transform.position);
				var attr = FarmRoot.Territory.GetAttribute(uv);
				FacilityBase facility = (attr == null) ? null : attr.Facility;
				DropToField(facility);
			}
		}
	}

	private void UpdatePosition(Vector3 position)
	{
		// This object sits at z 0 while the slot keeps its own depth.
		position.z = 0;
		transform.position = position;
		position.z = slot.transform.position.z;
		slot.transform.position = position;
	}

	private void OnDrag(DragGesture gesture)
	{
		switch (gesture.Phase)
		{
			case ContinuousGesturePhase.Started:
				StartedDrag(gesture);
				break;
			case ContinuousGesturePhase.Updated:
				UpdatedDrag(gesture);
				break;
			case ContinuousGesturePhase.Ended:
				EndedDrag(gesture);
				break;
		}
	}

	private void StartedDrag(DragGesture gesture)
	{
		fingerGuestureControl = true;
	}

	private void UpdatedDrag(DragGesture gesture)
	{
		FingerGestures.Finger finger = gesture.Fingers[0];
		Vector3 worldPos = SingletonBehaviour<IngameCamera>.Instance.Camera.ScreenToWorldPoint(finger.Position);
		UpdatePosition(worldPos);
	}

	private void EndedDrag(DragGesture gesture)
	{
		FacilityBase facility = null;
		if (gesture.Selection != null)
		{
			facility = gesture.Selection.GetComponent<FacilityBase>();
		}
		DropToField(facility);
	}

	private void DropToField(FacilityBase facility)
	{
		StockFarmFacility data = null;
		if (facility != null)
		{
			data = facility.GetComponent<StockFarmFacility>();
		}

		// Anything but a stock farm facility of the purchased type cancels the buy as a drop
		// outside.
		if (data == null || data.MstData.Id != mstShop.PurchasableId)
		{
			DropToOutside();
		}
		else if (data.IsAnimalSlotMax)
		{
			Model.MstFacility mstFacility = Model.MstFacility.FindByID(mstShop.PurchasableId);
			SingletonBehaviour<PopupMessageNotifier>.Instance.NoticeMessage(Localization.Format("SlotTransfer.Notice.AnimalSlotMax", mstFacility.Name), this.slot.transform.position, SeType.Normal);
			this.shop.BuyCancel();
		}
		else if (!data.CanAddAnimalSlot(SingletonBehaviour<AvatarManager>.Instance.MaxFamilyWorkload))
		{
			ButlerMessagePopup.Generate(Localization.Get("ButlerMessagePopup.CannotBuyFarmSlot"), () => this.shop.BuyCancel(), Localization.Get("ButlerMessagePopup.CannotBuyFarmSlot.Supplement"));
		}
		else
		{
			// The purchase is tied to the shop rather than to this object, which is destroyed just
			// below.
			this.shop.BuyAnimal(data)
				.WithLock(UIManager.LockType.Transparent)
				.Done(_ => shop.OnPurchaseCompleted())
				.Done(_ => SingletonBehaviour<TutorialManager>.Instance.CompleteOneStep())
				.AddTo(this.shop);
		}

		// Every outcome destroys this object and returns the camera to drag mode.
		Destroy(gameObject);

		SingletonBehaviour<IngameCamera>.Instance.ToNormalCamera(NormalCamera.Mode.Drag, true);
	}

	private void DropToOutside()
	{
		Vector3 pos = this.slot.transform.position;

		SingletonBehaviour<PopupMessageNotifier>.Instance.NoticeMessage(Localization.Get("SlotTransfer.Notice.DropToOutside"), pos, SeType.Normal);
		this.shop.BuyCancel();
	}
}

/*
 * Transfer strategies that move a facility on the field. Initialize stores the start position and
 * direction. OnOK checks that the spot is free and then saves the move to the layout being edited
 * or to the facility's own model, while OnCancel puts the facility back. TransferShopPurchase
 * changes the save and cancel steps into a shop purchase or rebirth, chaining promises that place
 * the facility, register its model and tell the shop when done.
 */
using System.Collections.Generic;
using UnityEngine;
using Model;
using UniRx;
using UniLinq;

public class TransferFacilityMove : TransferStrategy
{
	protected FacilityBase facility;
	protected LayoutModel editTarget;
	protected Vector3 startPosition;
	protected FacilityModel.Direction startDirection;

	public TransferFacilityMove(FacilityBase facility, LayoutModel editTarget)
	{
		this.facility = facility;
		this.editTarget = editTarget;
	}

	public bool IsReady 
	{
		get 
		{ 
			// Only shop mockups can be not ready, until their loading finishes.
			FacilityShopMockup mockup = facility as FacilityShopMockup;
			if (mockup == null) return true;
			return mockup.IsLoaded;
		}
	}

	public bool IsRotatable
	{
		get { return facility.Model.MstFacility.Rotatable; }
	}

	public virtual bool IsPutbackable
	{
		get { return facility.IsPutbackable(); }
	}

	public FieldObject Target
	{
		get { return facility; }
	}

	public Vector3 TargetPosition
	{
		get { return facility.Position; }
	}

	public void Initialize()
	{
		startPosition = facility.Position;
		startDirection = facility.Direction;
		facility.MoveStart();
	}

	public void OnOK(TransferUI transfer)
	{
		// A blocked spot shows a notice at the facility and hands the cancel back to the transfer
		// UI instead of saving.
		if (!facility.IsPutable())
		{
			string message = Localization.Get("TransferUI.NoSpace");
			SingletonBehaviour<PopupMessageNotifier>.Instance.NoticeMessage(message, TargetPosition, SeType.Normal);
			transfer.OnMoveCancel();
			return;
		}

		MoveEnd();
	}

	protected virtual void MoveEnd()
	{
		facility.MoveEnd();

		// In layout editing, only the layout's record is updated. Otherwise, the facility's model
		// gets the new transform and is moved.
		if (editTarget != null)
		{
			GridUV gird = facility.GetGridPoint();
			IngameController.Layout.UpdatePosition(facility.Model.Id, facility.Model.mstFacilityId, gird.u, gird.v, facility.Direction);
		}
		else
		{
			facility.UpdateModelTransform();
			facility.Model.Move();
		}

		SingletonBehaviour<FarmRoot>.Instance.Put(facility);
		SingletonBehaviour<SoundManager>.Instance.PlaySound("se_common_decide", 0);
	}

	public void OnCancel(TransferUI transfer)
	{
		// The start position and direction must be restored before MoveEnd, so the facility
		// settles where it began.
		facility.Position = startPosition;
		facility.Direction = startDirection;
		facility.MoveEnd();
		MoveCancel();
		SingletonBehaviour<SoundManager>.Instance.PlaySound("se_common_cancel", -1);
	}

	protected virtual void MoveCancel()
	{
	}

	public void OnChangeAngle(TransferUI transfer)
	{
		// The direction switches between Front and Back; any other value becomes Front.
		facility.Direction = (facility.Direction == FacilityModel.Direction.Front) ? FacilityModel.Direction.Back : FacilityModel.Direction.Front;
		facility.UpdatePutAnimation();
	}

	public void OnPutback(TransferUI transfer)
	{
		// Layout editing puts the facility back into the layout's stock. Otherwise it is removed
		// from the manager's collection and the field, and its model is unset.
		if(editTarget != null)
		{
			IngameController.Layout.Putback(this.facility, true);
		}
		else
		{
			SingletonBehaviour<FacilityManager>.Instance.UnsetFromCollection(facility.Model);
			SingletonBehaviour<FacilityManager>.Instance.RemoveFromField(facility);
			facility.PlayPutbackEffect();
			facility.Remove();
			facility.Model.Unset();
		}

		IngameController.Instance.IngameUIRoot.Shop.UpdateMenuItem();
	}

	public void OnDragUpdated(Vector2 dragPos)
	{
		// The offset between the facility's position and its grid-adjusted ground point is kept,
		// so the ground point follows the finger. For example, position (10,5), grid base (1,1)
		// and ground point (2,0) give an offset of (7,4), so a drag to (3,3) puts the facility at
		// (10,7).
		Vector2 pivotPos = facility.Position - TileObject.AdjustGridBaseVector() - facility.GroundPoint;
		facility.Position = dragPos + pivotPos;
	}
}

public class TransferShopPurchase : TransferFacilityMove
{
	private Shop shop;

	public TransferShopPurchase(FacilityBase facility, Shop shop, LayoutModel editTarget)
		: base(facility, editTarget)
	{
		this.shop = shop;
	}

	/// <summary>
	/// A facility being bought from the shop can never be put back.
	/// </summary>
	public override bool IsPutbackable
	{
		get { return false; }
	}

	protected override void MoveEnd()
	{
		// The base MoveEnd is not used here; the facility's model takes its transform before the
		// shop step runs.
		facility.MoveEnd();
		facility.UpdateModelTransform();

		if(shop.CurrentStatus == Shop.Status.Rebirth)
			RebirthFacility();
		else
			BuyFacility();
	}

	private void RebirthFacility()
	{
		// A rebirth in layout editing takes the stock entry with the lowest facilityId for this
		// facility type and records the new grid position under it. An existing model with that id
		// is adopted with the new transform, otherwise the facility's model takes that id and is
		// added to the collection.
		if(editTarget != null)
		{
			shop.RebirthFacility(editMode: true)
				.Done(f => SingletonBehaviour<FacilityManager>.Instance.PutToField(f))
				.Done(f => {
					var stocks = editTarget.FindStocks(f.Model.mstFacilityId);
					var stock = stocks.OrderBy(s => s.facilityId).First();
					var gird = f.GetGridPoint();
					IngameController.Layout.UpdatePosition(stock.facilityId, stock.mstFacilityId, gird.u, gird.v, f.Direction);

					var model = SingletonBehaviour<FacilityManager>.Instance.FindModelById(stock.facilityId);
					if(model != null)
					{
						model.SetTransform(f.Model.U, f.Model.V, f.Model.direction);
						f.Model = model;
					}
					else
					{
						f.Model.id = stock.facilityId;
						SingletonBehaviour<FacilityManager>.Instance.SetToCollection(f.Model);
					}
				})
				.Done(f => f.Restore(true))
				.Done(_ => shop.OnRebirthCompleted())
				.AddTo(shop);
		}
		else
		{
			shop.RebirthFacility(editMode: false)
				.Done(f => SingletonBehaviour<FacilityManager>.Instance.PutToField(f))
				.Done(f => SingletonBehaviour<FacilityManager>.Instance.SetToCollection(f.Model))
				.Done(f => f.Model.Set())
				.Done(m => shop.OnRebirthCompleted())
				.AddTo(shop);
		}

		SingletonBehaviour<SoundManager>.Instance.PlaySound("se_common_decide", 0);
	}

	private void BuyFacility()
	{
		if(editTarget != null)
		{
			// A purchase in layout editing creates the model with the crystal spent, gives it the
			// facility's grid point and direction, and then writes that model's id and position
			// into the layout.
			shop.BuyFacility(editMode: true)
				.Done(i => SingletonBehaviour<FacilityManager>.Instance.PutToField(i.facility))
				.Then(i =>
					i.facility.Model.Create(i.usedCrystal, true)
					    .Done((FacilityModel m) => {
						SetTransformToModel(m, i);
					    })
				)
				.Done(m => IngameController.Layout.UpdatePosition(m.Id, m.mstFacilityId, m.U, m.V, m.direction))
				.Done(_ => shop.OnPurchaseCompleted())
				.AddTo(shop);
		}
		else
		{
			// Outside layout editing, the purchased facility is put on the field and added to the
			// collection, and its model is created. The purchase is then completed and one
			// tutorial step is marked done.
			shop.BuyFacility(editMode: false)
				.Done(i => SingletonBehaviour<FacilityManager>.Instance.PutToField(i.facility))
				.Done(i => SingletonBehaviour<FacilityManager>.Instance.AddToCollection(i.facility.Model))
				.Done(i => i.facility.Model.Create(i.usedCrystal, false).AddTo(shop))
				.Done(_ => shop.OnPurchaseCompleted())
				.Done(_ => SingletonBehaviour<TutorialManager>.Instance.CompleteOneStep())
				.AddTo(shop);
		}
	}

	private void SetTransformToModel(FacilityModel model, Shop.BuyInfo info)
	{
		GridUV gird = info.facility.GetGridPoint();
		model.SetTransform(gird.u, gird.v, info.facility.Direction);
	}

	protected override void MoveCancel()
	{
		// The cancel that matches the shop's current mode is called.
		if(shop.CurrentStatus == Shop.Status.Rebirth)
			shop.CancelRebirthFacility();
		else
			shop.BuyCancel();
	}
}

/*
 * Base for production facilities built from slots. Each slot is a FacilitySlot spawned from a
 * prefab under the facility. Slots are rebuilt from the model's slot models, and the working
 * avatar is restored only while a slot is utilizing. An avatar links when production starts and
 * unlinks when it completes, unless another slot is still utilizing. Production visuals hide
 * during a move and show again after it, and the tutorial checks use the current step's target
 * category.
 */
using System.Collections.Generic;
using Model;
using Tutorial;
using UnityEngine;

public abstract class UtilityFacilityBase : FacilityBase
{
	protected UtilityFacilityBase()
	{
	}

	public List<FacilitySlot> Slots
	{
		get
		{
			return this.facilitySlots;
		}
	}

	public int SlotCount
	{
		get
		{
			return this.facilitySlots.Count;
		}
	}

	public Prefab GetSlotPrefab()
	{
		return this.facilitySlotPrefab;
	}

	public override void Start()
	{
		base.Start();
		if (this.productPosition != null)
		{
			this.productPosition.ShowProduction(this.IsFront);
		}
	}

	protected bool CheckOnTapTutorialTarget
	{
		get
		{
			TutorialManager instance = SingletonBehaviour<TutorialManager>.Instance;
			// True when a tutorial is running and this facility is not the category the current
			// step targets.
			return instance.InTutorial && this.MstData.Category != instance.CurrentStepGroup.Target.facility;
		}
	}

	protected FacilitySlot InstantiateSlot(FacilitySlotModel slot)
	{
		// A new slot becomes a child of the facility's object. It is tracked both in the slot list
		// and as a child field object.
		FacilitySlot facilitySlot = Util.InstantiateTo<FacilitySlot>(base.gameObject, this.facilitySlotPrefab);
		facilitySlot.Initialize(this, slot);
		this.facilitySlots.Add(facilitySlot);
		this.AddChild(facilitySlot);
		return facilitySlot;
	}

	protected void PrepareEmptySlots(int max)
	{
		// Adds empty slots until the count reaches max. For example, 1 slot with max 3 adds two. A
		// count already at or above max adds nothing.
		while (this.SlotCount < max)
		{
			this.InstantiateSlot(null);
		}
	}

	protected override void RestoreSlots()
	{
		if (this.Model == null)
		{
			return;
		}
		if (this.Model.slots == null)
		{
			return;
		}
		foreach (FacilitySlotModel slotModel in this.Model.slots)
		{
			// Matches slots by model reference. An existing slot is re-initialized, and a model
			// without a slot gets a new one.
			FacilitySlot facilitySlot = this.facilitySlots.Find((FacilitySlot s) => s.SlotModel == slotModel);
			if (facilitySlot == null)
			{
				this.InstantiateSlot(slotModel);
			}
			else
			{
				facilitySlot.Initialize(this, facilitySlot.SlotModel);
			}
		}
	}

	protected override void RestoreWorking()
	{
		if (this.Model == null)
		{
			return;
		}
		if (!this.Model.IsExistUtilizingSlotModel)
		{
			return;
		}
		AvatarModel avatarModel = null;
		int? assignedAvatarId = this.Model.assignedAvatarId;
		if (assignedAvatarId != null)
		{
			int? assignedAvatarId2 = this.Model.assignedAvatarId;
			int id = assignedAvatarId2.Value;
			avatarModel = SingletonBehaviour<AvatarManager>.Instance.FindModelByID(id);
		}
		// Uses the recorded avatar if it can be found, and otherwise a handoff butler, so a
		// working facility always gets an avatar.
		if (avatarModel == null)
		{
			avatarModel = this.GetHandoffButler();
		}
		this.LinkAvatar(avatarModel, true, this.OverrideAnimeName, 0f);
	}

	protected override void RestoreLayoutEdit()
	{
		foreach (FacilitySlot facilitySlot in this.facilitySlots)
		{
			facilitySlot.SuspendLayoutEdit();
		}
	}

	protected override void OnModelCreated()
	{
		this.Restore(false);
	}

	public virtual void OnUtilized(MstItemRecipe mstRecipe, AvatarModel avatarModel, bool alchemizeFlg = false)
	{
		// The slot sound is skipped for alchemize use or when no sound name is set.
		if (this.slotSe != string.Empty && !alchemizeFlg)
		{
			SingletonBehaviour<SoundManager>.Instance.PlaySound(this.slotSe);
		}
		this.LinkAvatar(avatarModel, false, this.OverrideAnimeName, 0f);
	}

	public override void Remove()
	{
		foreach (FacilitySlot facilitySlot in this.Slots)
		{
			facilitySlot.OnRemove();
		}
		base.Remove();
	}

	protected virtual string OverrideAnimeName
	{
		get
		{
			return null;
		}
	}

	public virtual void OnProduceCompleted()
	{
		// The avatar stays while any slot is still utilizing. It is released only after the last
		// production finishes.
		if (this.Model.IsExistUtilizingSlotModel)
		{
			return;
		}
		if (this.toolTipUI != null)
		{
			this.toolTipUI.Close();
		}
		this.UnlinkAvatar(base.BelongMainAvatar, false, 0f);
	}

	public virtual void OnCollected()
	{
		if (this.collectionSe != string.Empty)
		{
			SingletonBehaviour<SoundManager>.Instance.PlaySound(this.collectionSe);
		}
	}

	public bool IsExistUtilizingSlot()
	{
		return this.facilitySlots.Exists((FacilitySlot f) => f.IsUtilizing);
	}

	public bool IsExistWaitingSlot()
	{
		return this.facilitySlots.Exists((FacilitySlot f) => f.IsWaiting);
	}

	public bool IsExistUpdatingSlot()
	{
		return this.facilitySlots.Exists((FacilitySlot f) => f.IsUpdating);
	}

	public bool IsExistCompletedSlot()
	{
		return this.facilitySlots.Exists((FacilitySlot f) => f.IsCompleted);
	}

	public GameObject GetEmptyProductionPoint()
	{
		return (!(this.productPosition == null)) ? this.productPosition.GetEmptyProductionPoint() : null;
	}

	public override void MoveStart()
	{
		// Production visuals are hidden before the base move starts and shown again, facing the
		// current direction, before the base move ends.
		if (this.productPosition != null)
		{
			this.productPosition.HideProduction();
		}
		base.MoveStart();
	}

	public override void MoveEnd()
	{
		if (this.productPosition != null)
		{
			this.productPosition.ShowProduction(this.IsFront);
		}
		base.MoveEnd();
	}

	public void ShowButlerHandoffMessage()
	{
		ButlerMessagePopup.Generate(Localization.Get("UtilityFacility.ButlerMessage.Handoff"), null, null);
	}

	public virtual void ShowTutorialUtilizeIndicator()
	{
		if (!SingletonBehaviour<TutorialManager>.Instance.InTutorial)
		{
			return;
		}
		IndicatorFactory.GenerateForField(base.gameObject, null, Indicator.Direction.Down, Indicator.LabelType.None);
	}

	public virtual void HideTutorialUtilizeIndicator()
	{
		IndicatorFactory.Remove();
	}

	[SerializeField]
	private ProductPosition productPosition;

	[SerializeField]
	private Prefab facilitySlotPrefab;

	[SerializeField]
	private string slotSe;

	[SerializeField]
	private string collectionSe;

	protected List<FacilitySlot> facilitySlots = new List<FacilitySlot>();

	protected ToolTipUI toolTipUI;
}

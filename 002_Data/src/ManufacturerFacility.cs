/*
 * Runs a production building: tapping it at home collects one finished slot, or starts production
 * with the building's assigned avatar, or first asks the player to pick a worker. The chosen
 * avatar's maximum workload sizes the empty slots before the recipe view opens for this facility's
 * recipes. The working animation starts when an avatar is linked outside a restore, or on restore
 * when a slot is in use, and it ends on unlink. Local notifications for a slot are keyed by the
 * slot id, so scheduling and cancelling address the same entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class ManufacturerFacility : UtilityFacilityBase {
	private ProduceItemChooseView produceView;
	private AvatarSelectWindow avatarSelectWindow;

	protected override string OverrideAnimeName { get { return OverrideAnimationName(); } }

	public ManufacturerFacility() { }

	/// <summary>
	/// Outside home only the base tap runs. At home, a finished product takes priority over opening
	/// any dialog.
	/// </summary>
	public override void OnTap(bool isHome) {
		base.OnTap(isHome);
		if (!isHome) return;
		if (CheckOnTapTutorialTarget) return;
		// Only the first completed slot is collected per tap, and the method returns even if
		// collection fails.
		foreach (FacilitySlot slot in facilitySlots) {
			if (slot.IsCompleted) {
				bool collected = slot.Collect();
				// The tutorial advances only when the collect call reports success.
				if (SingletonBehaviour<TutorialManager>.Instance.InTutorial) {
					if (collected) {
						SingletonBehaviour<TutorialManager>.Instance.CompleteOneStep();
					}
				}
				return;
			}
		}
		if (BelongMainAvatar == null) {
			OpenAvatarMenu();
		} else {
			OpenProduceDialog(BelongMainAvatar.ModelData);
		}
	}

	/// <summary>
	/// A restore does not pass through LinkAvatar's animation start, so the animation is started
	/// here when a slot is in use.
	/// </summary>
	protected override void RestoreWorking() {
		base.RestoreWorking();
		if (Model.IsExistUtilizingSlotModel) {
			StartWorkingAnimation();
		}
	}

	protected override AvatarControl LinkAvatar(AvatarModel avatarModel, bool restore, string overrideAnime, float delaySeconds) {
		if (!restore) {
			StartWorkingAnimation();
		}
		return base.LinkAvatar(avatarModel, restore, overrideAnime, delaySeconds);
	}

	/// <summary>
	/// Bakery and any unlisted category share the default animation name.
	/// </summary>
	private string OverrideAnimationName() {
		switch (Category) {
			case global::Model.FacilityCategory.FeedMill: return "WorkingFeedMill";
			case global::Model.FacilityCategory.Blacksmith: return "WorkingSmithy";
			case global::Model.FacilityCategory.Bakery:
			default: return "WorkingManufacturer";
		}
	}

	public override void UnlinkAvatar(AvatarControl avatar, bool immediate, float delaySeconds) {
		base.UnlinkAvatar(avatar, immediate, delaySeconds);
		EndWorkingAnimation();
	}

	public void SetNotification(FacilitySlotModel slotModel) {
		if (!SceneContext.IsHome) return;
		// The cast truncates, so 90.7 seconds remaining schedules at 90 seconds.
		var seconds = (int)(slotModel.endAt - GameTime.Now).TotalSeconds;
		if (Game.User.notification.Check(NotificationModel.Type.Manufacturer) && !NotificationModel.CheckSilentTime(seconds)) {
			var message = Localization.Format("Manufacturer.Notification", slotModel.MstItemRecipe.MstItem.Name);
			// Slot id 3 maps to notification id 9003. CancelNotification uses the same formula so
			// it finds this entry.
			var id = 9000 + (int)slotModel.id;
			LocalNotificationManager.SetNotification(message, seconds, id);
		}
	}

	public void CancelNotification(FacilitySlotModel slotModel) {
		var id = 9000 + (int)slotModel.id;
		LocalNotificationManager.CancelNotification(id);
	}

	/// <summary>
	/// Slot tooltips are hidden before the base handling, but only when no slot is still in use.
	/// </summary>
	public override void OnProduceCompleted() {
		if (!IsExistUtilizingSlot()) {
			CloseAllRetainUI();
		}
		base.OnProduceCompleted();
	}

	public override void CloseAllRetainUI() {
		foreach (var slot in facilitySlots) {
			slot.HideToolTip();
		}
	}

	private void OpenAvatarMenu() {
		if (BelongMainAvatar != null && BelongMainAvatar.ModelData.IsButler) {
			ShowButlerHandoffMessage();
			return;
		}
		// An open produce view blocks the worker picker.
		if (produceView != null) return;
		// Only workable, available avatars that are not already working are offered.
		var avatars = SingletonBehaviour<AvatarManager>.Instance.Workers.FindAll(a => { return a.Workable && a.IsAvailable && !a.IsWorking(); });
		if (avatars.Count == 0) {
			NoticeFieldMessage(Localization.Get("DoesNotHaveAnyWorkableAvatar"));
			return;
		}
		avatars.SortForWork(Model.MstFacility);
		// The window is created and configured once while this field holds it; the decide callback
		// then opens the produce dialog.
		if (avatarSelectWindow == null) {
			avatarSelectWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarSelectWindow>("AvatarSelectWindow");
			avatarSelectWindow.ReceiveSettings(MstData.Name, DisplayNumType.Vitality, avatars, MstData, 1);
			avatarSelectWindow.onDecide = OnAvatarSelectDialogDecide;
		}
	}

	private void OpenProduceDialog(AvatarModel avatarModel) {
		produceView = SingletonBehaviour<UIManager>.Instance.PresentUI<ProduceItemChooseView>("ProduceItemChooseView");
		var maxWorkload = avatarModel.MaxWorkload();
		PrepareEmptySlots(maxWorkload);
		var mstRecipeList = MstItemRecipe.FindAllRecipeByFacilityID(Model.mstFacilityId);
		produceView.Initialize(this, mstRecipeList, avatarModel, facilitySlots);
		toolTipUI = produceView;
	}

	private void OnAvatarSelectDialogDecide(List<AvatarModel> list) {
		// Only the first selected avatar is used.
		var avatarModel = list[0];
		OpenProduceDialog(avatarModel);
	}

	public int GetVertexPropertyCount() {
		var path = GetComponent<PathWithDirection>();
		if (path == null) return 0;
		return path.Count;
	}

	public VertexProperty GetVertexProperty(int index) {
		var path = GetComponent<PathWithDirection>();
		var property = path.GetProperty(index);
		// A building facing back mirrors its path, so left and right swap; other horizon values
		// pass through unchanged.
		if (Direction == FacilityModel.Direction.Back) {
			if (property.horizon == VertexProperty.Horizon.Left) {
				property.horizon = VertexProperty.Horizon.Right;
			} else if (property.horizon == VertexProperty.Horizon.Right) {
				property.horizon = VertexProperty.Horizon.Left;
			}
		}
		return property;
	}
}

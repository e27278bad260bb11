/*
 * Tooltip for a facility slot that is producing an item, anchored to the slot with a (0, -40, 0)
 * offset. Initialize takes the item from the slot and creates a RemainingTime under
 * remainingTimePosition. That timer is driven by the slot's counter and passed the crystal
 * callback. Initialize then loads the item icon, builds the avatar figure, computes bounds and
 * fills the labels. The base class's disappear hook is routed to onDisappeared.
 */
using System;
using UnityEngine;
using Model;

public class UtilizingView : ToolTipUI
{
	[SerializeField]
	private GameObject avatarContentsObj;

	[SerializeField]
	private UI2DSprite icon;

	[SerializeField]
	private UILabel physicalStrengthLabel;

	[SerializeField]
	private UILabel productNameLabel;

	[SerializeField]
	private GameObject nguiAvatar;

	[SerializeField]
	private GameObject remainingTimePosition;

	MstItem mstItem;
	AvatarModel avatar;
	RemainingTime remainingTime;

	public RemainingTime RemainingTime
	{
		get
		{
			return remainingTime;
		}
	}

	public Action onDisappeared;

	public void Initialize(AvatarModel avatar, FacilitySlot slot,
						   Action<int, Action<int, Vector3>> onDiamondUsed = null)
	{
		// Common
		base.Initialize(slot.transform, new Vector3(0, -40, 0));

		mstItem = slot.ProducingItem;

		// UtilizingView
		this.avatar = avatar;

		// The timer is created by name and reparented here; its crystal callback is the
		// onDiamondUsed passed in, which may be null.
		remainingTime = SingletonBehaviour<UIManager>.Instance.GenerateUI<RemainingTime>("RemainingTime");
		Util.Reparent(remainingTimePosition, remainingTime.gameObject);
		remainingTime.Initialize(slot.Counter);
		remainingTime.OnCrystalUsed = onDiamondUsed;

		SingletonBehaviour<AssetManager>.Instance.Get<Sprite>(mstItem.ImagePath, (s) => { icon.sprite2D = s; });

		if (avatar != null) {
			// A butler is drawn from a dummy butler model created under avatarContentsObj, then
			// moved under nguiAvatar at local zero; other avatars are created under nguiAvatar
			// directly.
			if (avatar.IsButler) {
				var avatarUI = AvatarManager.Avatars.GenerateNGUIControl(DummyAvatarModelFactory.Butler(), avatarContentsObj);
				avatarUI.gameObject.transform.parent = nguiAvatar.transform;
				avatarUI.transform.localPosition = Vector3.zero;
			} else {
				AvatarManager.Avatars.GenerateNGUIControl(avatar, nguiAvatar);
			}
		}

		// Disappeared reads onDisappeared when it runs, so callers can assign it after Initialize.
		OnDisappeared = Disappeared;

		// Bounds are computed after the timer and avatar are attached.
		CalcBounds();

		UpdateView();
	}

	void UpdateView()
	{
		productNameLabel.text = mstItem.Name;

		int workload = 0;
		if (avatar != null) {
			workload = avatar.AvailableWorkload();
			physicalStrengthLabel.text = workload.ToString();
		} else {
			// Without an avatar the whole avatar section is hidden and the workload label is left
			// unset.
			avatarContentsObj.SetActive(false);
		}

	}

	void Disappeared()
	{
		if (onDisappeared != null) {
			onDisappeared();
		}
	}
}

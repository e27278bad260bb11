/*
 * Runs a decoration where a limited number of worker avatars can play. Each avatar takes a slot in
 * playingAvatarIDs, and the slot is the index of an entrance tile. Awake loads an avatar animation
 * asynchronously, and taps and restores only link avatars once it has arrived. A slot index
 * selects the avatar's entrance tile, its path vertex, and its parent position object.
 * UnlinkAvatar frees the slot, and the Idle animation plays when the last avatar leaves.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Model;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class ActionDecorationFacility : DecorationFacility
{
	public ActionDecorationFacility()
	{
	}

	public bool IsPlayable
	{
		get
		{
			// True only when an entrance exists and it has more tiles than linked avatars. For
			// example, 2 tiles with 1 avatar is playable, but 2 tiles with 2 avatars is not.
			return !(this.entrance == null) && this.entrance.LocalTiles.Length > this.AvatarControls.Count;
		}
	}

	public bool IsAnimationWithAvatar
	{
		get
		{
			return this.avatarPositions != null;
		}
	}

	public DynamicAvatarAnimation AvatarAnimation
	{
		get
		{
			return this.avatarAnimation;
		}
	}

	public override void Awake()
	{
		base.Awake();
		this.entrance = base.GetComponent<AreaEntrance>();
		this.vertexes = base.GetComponent<PathWithDirection>();
		DecoFacilityProperty property = base.GetComponent<DecoFacilityProperty>();
		// An empty position array leaves avatarPositions null, so IsAnimationWithAvatar is false
		// and SetPlayingAvatar does not reparent the avatar.
		if (property.avatarPositions.Length > 0)
		{
			this.avatarPositions = property.avatarPositions;
		}
		if (this.entrance != null)
		{
			// There is one nullable slot per entrance tile, and a null slot is free.
			this.playingAvatarIDs = new int?[this.entrance.LocalTiles.Length];
		}
		this.avatarAnimation = null;
		SingletonBehaviour<AssetManager>.Instance.Get<DynamicAvatarAnimation>(property.GetAvatarAnimationAssetPath(), delegate(DynamicAvatarAnimation anim)
			{
				// The load finishes later, so the callback first checks whether this component or
				// its object has since been destroyed.
				if (this == null || this.gameObject == null)
				{
					return;
				}
				if (anim == null)
				{
					Debug.LogError("[Action Deco] avatar animation not found : " + this.name);
					return;
				}
				this.avatarAnimation = anim;
			});
	}

	public override bool IsStandBy()
	{
		// Stands by only once the asynchronous animation load has produced an asset.
		return this.avatarAnimation != null;
	}

	protected override void RestoreWorking()
	{
		base.RestoreWorking();
		if (!this.IsPlayable)
		{
			return;
		}
		// The restored flag makes the slot filling run once per instance, even if RestoreWorking
		// is called again.
		if (this.restored)
		{
			return;
		}
		for (int i = 0; i < this.playingAvatarIDs.Length; i++)
		{
			List<AvatarModel> list = this.SelectFreeAvatars();
			// Head avatars are never chosen when restoring.
			list.RemoveAll((AvatarModel a) => a.IsHead);
			if (list.Count > 0)
			{
				AvatarModel avatar = list.Sample<AvatarModel>();
				AvatarControl avatarControl = this.LinkAvatar(avatar, true, null, 0f);
				this.SetPlayingAvatar(avatarControl);
			}
		}
		this.restored = true;
	}

	protected override AvatarControl LinkAvatar(AvatarModel avatar, bool restore, string overrideAnime, float delaySeconds)
	{
		if (avatar == null)
		{
			return null;
		}
		// Takes the first free slot. When every slot is taken, the avatar is still linked but no
		// slot records it.
		int slot = Array.FindIndex<int?>(this.playingAvatarIDs, (int? id) => id == null);
		if (slot >= 0)
		{
			this.playingAvatarIDs[slot] = avatar.id;
		}
		AvatarControl avatarControl = base.AppearAvatarControl(avatar, null, restore, delaySeconds);
		avatarControl.TileObject = this;
		avatarControl.Assign(false);
		avatar.Assign(AvatarModel.AssignType.Deco, false);
		// Applies the loaded animation. This may still be null if called before the load
		// completes.
		avatarControl.OverrideAnimation(this.avatarAnimation);
		return avatarControl;
	}

	public override void UnlinkAvatar(AvatarControl control, bool immediate, float delaySeconds)
	{
		if (!this.avatarControls.Contains(control))
		{
			return;
		}
		// Does the unlinking itself through LeaveAvatar and the list removal, rather than chaining
		// to the base UnlinkAvatar.
		base.LeaveAvatar(control, immediate, 0f);
		this.avatarControls.Remove(control);
		int slot = Array.FindIndex<int?>(this.playingAvatarIDs, (int? id) => id != null && id == control.Id);
		if (slot >= 0)
		{
			this.playingAvatarIDs[slot] = null;
		}
		SingletonBehaviour<FarmRoot>.Instance.Put(control);
		control.Unassign();
		control.ModelData.Unassign();
		control.CleaningTransform();
		control.ResetAnimator();
		control.TileObject = null;
		// The facility returns to Idle only after its last avatar has left.
		if (this.AvatarControls.Count == 0)
		{
			this.EndWorkingAnimation();
		}
	}

	public override void OnTap(bool isHome)
	{
		base.OnTap(isHome);
		if (!this.IsStandBy())
		{
			return;
		}
		if (!isHome)
		{
			return;
		}
		if (!this.IsPlayable)
		{
			return;
		}
		// A tap links one random free worker. Unlike RestoreWorking, head avatars are not filtered
		// out.
		List<AvatarModel> list = this.SelectFreeAvatars();
		if (list.Count > 0)
		{
			this.LinkAvatar(list.Sample<AvatarModel>(), false, null, 0f);
		}
	}

	public void AssignFreeAvatar()
	{
		List<AvatarModel> list = this.SelectFreeAvatars();
		if (list.Count > 0)
		{
			this.LinkAvatar(list.Sample<AvatarModel>(), false, null, 0f);
		}
	}

	public List<AvatarModel> SelectFreeAvatars()
	{
		return SingletonBehaviour<AvatarManager>.Instance.Workers.FindAll((AvatarModel a) => !a.IsEnjoying && a.IsAvailable);
	}

	/// <summary>
	/// With Conditional("DEBUG"), calls to this method are compiled away unless DEBUG is defined.
	/// </summary>
	[Conditional("DEBUG")]
	private void DebugAvatarSelect()
	{
		AvatarCollection avatarCollection = SingletonBehaviour<AvatarManager>.Instance.Workers.FindAll((AvatarModel a) => a.IsAvailable);
		if (avatarCollection.Count <= 0)
		{
			ConfirmWindow.GenerateOK("遊べるアバターがいません", null);
			return;
		}
		AvatarCollection avatarCollection2 = avatarCollection;
		AvatarSelectWindow avatarSelectWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarSelectWindow>();
		avatarSelectWindow.ReceiveSettingsWithoutEvent("デバック機能", DisplayNumType.None, avatarCollection2, null, 1);
		avatarSelectWindow.SetIdleAnimation(avatarCollection2);
		avatarSelectWindow.onDecide = delegate(List<AvatarModel> models)
		{
			if (models[0] == null)
			{
				ConfirmWindow.GenerateOK("遊べるアバターがいません", null);
				return;
			}
			// Shows a message and links nothing if the chosen avatar's id already sits in a slot.
			foreach (int? num in this.playingAvatarIDs)
			{
				int? num2 = num;
				if (num2 == null)
				{
					continue;
				}
				int? id = models[0].id;
				if (id == null)
				{
					continue;
				}
				int? num4 = num;
				int? id2 = models[0].id;
				if (num4.GetValueOrDefault() == id2.GetValueOrDefault() && num4 != null && id2 != null)
				{
					ConfirmWindow.GenerateOK("選択したアバターは同じ場所で遊んでいます", null);
					return;
				}
			}
			this.LinkAvatar(models[0], false, null, 0f);
		};
	}

	public override GridUV GetEntranceTile(AvatarControl avatar)
	{
		if (this.entrance == null)
		{
			return base.GetGridPoint();
		}
		// An avatar without a slot gets index -1, which Clamp turns into tile 0.
		int slot = Array.FindIndex<int?>(this.playingAvatarIDs, (int? id) => id != null && id == avatar.Id);
		int tile = Mathf.Clamp(slot, 0, this.entrance.LocalTiles.Length - 1);
		return base.GetGridPoint() + base.GetLocalUV(this.entrance.LocalTiles[tile]);
	}

	public VertexProperty GetVertexProperty(AvatarControl avatar)
	{
		int slot = Array.FindIndex<int?>(this.playingAvatarIDs, (int? id) => id != null && id == avatar.Id);
		VertexProperty result = this.vertexes.GetProperty(slot);
		// Facing Back mirrors the path, so Left and Right swap. Any other horizon value is
		// unchanged.
		if (base.Direction == FacilityModel.Direction.Back)
		{
			if (result.horizon == VertexProperty.Horizon.Left)
			{
				result.horizon = VertexProperty.Horizon.Right;
			}
			else if (result.horizon == VertexProperty.Horizon.Right)
			{
				result.horizon = VertexProperty.Horizon.Left;
			}
		}
		return result;
	}

	public void SetPlayingAvatar(AvatarControl avatar)
	{
		this.StartWorkingAnimation();
		if (this.avatarPositions == null)
		{
			return;
		}
		int slot = Array.FindIndex<int?>(this.playingAvatarIDs, (int? id) => id != null && id == avatar.Id);
		// Clamping maps a missing slot (-1) to position 0. It also maps slots beyond the position
		// array to its last entry.
		slot = Mathf.Clamp(slot, 0, this.avatarPositions.Length - 1);
		GameObject parent = this.avatarPositions[slot];
		Util.Reparent(parent, avatar.gameObject);
	}

	private AreaEntrance entrance;

	private PathWithDirection vertexes;

	private GameObject[] avatarPositions;

	private int?[] playingAvatarIDs;

	private DynamicAvatarAnimation avatarAnimation;

	private bool restored;
}

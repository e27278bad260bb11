/*
 * NGUI avatar that drives an AvatarAnimationControl. It swaps animator controllers for override
 * names and copies the animation of the matching field AvatarControl. Setup must run before any
 * ChangeAnimation, since animControl is only fetched there.
 */
using UnityEngine;
using System;
using UniRx;

public class NGUIAvatarControl : NGUIAvatarBase
{
	
	[SerializeField,ReadOnly]
	AvatarAnimationControl animControl;

	#region public
	public void Setup ()
	{
		animControl = GetComponent<AvatarAnimationControl>();
		animControl.Setup();
	}

	public void InitializeCollaborationButler()
	{
		gameObject.SetActive (true);
	}
	#endregion

	#region protected override
	public override void ChangeAnimation(AnimationRequest request)
	{
		base.ChangeAnimation(request);

		// A non-empty override name loads that controller from AvatarAnimationDB. Otherwise the
		// animator is reset before the request's state is played.
		if (!String.IsNullOrEmpty(request.overrideName))
		{
			OverrideAnimation(request.overrideName);
		}
		else
		{
			animControl.ResetAnimator();
		}

		animControl.ChangeAnimation (request);
	}
	#endregion

	#region private
	void OverrideAnimation(string overrideAnimName)
	{
		var animDB = SharedDB.Find<AvatarAnimationDB>();
		var newAnim = animDB.Find(overrideAnimName);
		animControl.ChangeAnimatorController(newAnim);
	}

	public void OverrideAnimation(DynamicAvatarAnimation avatarAnimation)
	{
		animControl.ChangeAnimatorController(avatarAnimation);
	}

	public override void SyncAnimation(AvatarModel model)
	{
		var control = null as AvatarControl;
		// Butler models are looked up by handoff ID and others by ID. A model without an id finds
		// no control and falls back to the Avatar idle request.
		if (model.IsButler && model.id != null)
			control = AvatarManager.Avatars.FindByHandoffID(model.id.Value);
		else if (model.id != null)
			control = AvatarManager.Avatars.FindByID(model.id.Value);

		if (control != null)
		{
			string anim;
			// Parade, FriendParade and Bow overrides show Idle. At a facility outside the Unique
			// action group, the facility decides the name. Otherwise the field avatar's current
			// request name is copied. The override name is passed along in every case.
			if (control.OverrideAnimationName == "Parade" || control.OverrideAnimationName == "FriendParade") {
				anim = "Idle";
			} else if (control.OverrideAnimationName == "Bow") {
				anim = "Idle";
			} else if (control.Facility != null && !control.ActState.IsGroup (ActionGroup.Unique)) {
				anim = this.GetFacilityAnimName (control);
			} else {			
				anim = control.ActState.AnimRequest.name;
			}

			this.animRequest = new AnimationRequest (anim, control.OverrideAnimationName);
		}
		else
		{
			this.animRequest = AnimationRequest.Avatar.Idle();
		}

		ChangeAnimation(this.animRequest);
	}

	/// <summary>
	/// Only the listed facility types map to Idle or Walk; any other facility plays FacilityAction.
	/// </summary>
	private string GetFacilityAnimName(AvatarControl control) {
		var facility = control.Facility;
		if (facility == null)
		{ 
			return "Idle";
		}

		if (facility is ActionDecorationFacility) {
			return "Idle";
		}

		if (facility is ShoppingCartFacility) {
			return "Walk";
		}

		if (facility is NurseryFacility) {
			return "Walk";
		}

		if (facility is SchoolFacility) {
			return "Walk";
		}

		return "FacilityAction";
	}

	public void SwitchedToCutinAnimation(CutinType type, int assignNumber = 0)
	{
		animControl.ChangeCutinAnimation(type, assignNumber);
	}


	#endregion

	#region MonoBehaviour

	/// <summary>
	/// Replays the stored request on re-enable; this is skipped until a model is set.
	/// </summary>
	void OnEnable()
	{
		if (modelData == null)
			return;
		ChangeAnimation(this.animRequest);
	}

	#endregion
}

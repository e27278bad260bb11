/*
 * Parade avatar drawn in the NGUI layer that sends initialization and animation requests on to a
 * ParadeAvatarAnimationControl. Setup must hand over that control before Initialize runs.
 * SyncAnimation copies the current request from the field parade avatar that has the same model
 * id. When no parade avatar list exists, or no avatar in it matches, it falls back to Idle
 * variation 0.
 */
using UnityEngine;

public class NGUIParadeAvatarControl : NGUIAvatarBase
{
	[SerializeField]
	[ReadOnly]
	protected ParadeAvatarAnimationControl animControl;

	public void Setup(ParadeAvatarAnimationControl animControl)
	{
		this.animControl = animControl;
	}

	public override void Initialize(AvatarModel model, AtlasOption atlasOption)
	{
		base.Initialize(model, atlasOption);
		this.animControl.Initialize();
	}

	public override void ChangeAnimation(AnimationRequest request)
	{
		base.ChangeAnimation(request);
		this.animControl.Play(request.name, request.variationIndex);
	}

	public override void SyncAnimation(AvatarModel model)
	{
		if (AvatarManager.ParadeAvatars == null) {
			this.ChangeAnimation(AnimationRequest.Parade.Idle(0));
			return;
		}

		ParadeAvatarControl control = AvatarManager.ParadeAvatars.FindControlByID(model.id.Value);
		if (control == null) {
			this.ChangeAnimation(AnimationRequest.Parade.Idle(0));
			return;
		}
		this.ChangeAnimation(control.AnimationRequest);
	}
}

/*
 * UI counterpart of the field avatar: it retains an atlas from AtlasManager with the given options
 * and hides its parts until that atlas is ready. Once ready, it sets the sprites and shows them.
 * Subclasses receive the latest AnimationRequest through ChangeAnimation, and that request is
 * replayed whenever the object is re-enabled. The render queue comes from an enclosing
 * NGUIFacility when there is one. Otherwise it comes from a shared counter that NGUIAvatarCounter
 * resets in its LateUpdate, giving each avatar adjusted before that reset its own offset.
 */
using System;
using UnityEngine;

public abstract class NGUIAvatarBase : NGUIOverlapLeaf
{
	protected AvatarModel modelData;
	protected AvatarAtlas atlas;

	protected AvatarPartsRenderer partsRenderer;

	protected AnimationRequest animRequest;

	public abstract void SyncAnimation(AvatarModel model);

	[SerializeField, ReadOnly]
	protected Avatar.DirectionStatus dirStatus = new Avatar.DirectionStatus();
	[SerializeField, ReadOnly]
	protected Avatar.DirectionStatus prevDirStatus = new Avatar.DirectionStatus();



	#region Properties

	public bool IsFront
	{
		get
		{
			return dirStatus.IsFront;
		}
	}

	public bool IsLeft
	{
		get
		{
			return dirStatus.IsLeft;
		}
	}

	public AvatarModel ModelData
	{
		get
		{
			return modelData;
		}
	}

	public int Id
	{
		get
		{
			return ModelData.id.Value;
		}
	}

	public AvatarAtlas Atlas
	{
		get
		{
			return atlas;
		}
	}

	public AnimationRequest AnimationRequest
	{
		get
		{
			return animRequest;
		}
	}

	#endregion

	protected override int AdjustRenderQueue(int before)
	{
		var facility = gameObject.GetComponentInParent<NGUIFacility>();

		if(facility != null)
			return facility.RenderQueue;
			
		// Example: with before at 3000 and two avatars already counted, this avatar gets 3002 and
		// the counter becomes 3.
		var result = before + NGUIAvatarCounter.Count;
		NGUIAvatarCounter.Increase();
		return result;
	}

	/// <summary>
	/// A null callback is ignored. A non-null one runs now if the avatar is ready, or is stored as
	/// the atlas's PackedCallback.
	/// </summary>
	protected Action onReady
	{
		set
		{
			var callback = value;
			if(callback != null)
			{
				if(IsReady)
				{
					callback();
				}
				else
				{
					atlas.PackedCallback = callback;
				}
			}
		}
	}

	public virtual bool IsReady
	{
		get
		{
			return modelData != null && atlas != null && atlas.IsReady;
		}
	}

	public virtual void Initialize(AvatarModel model, AtlasOption atlasOption)
	{
		gameObject.SetActive (true);
	    
		this.modelData = model;

		// ChangeOfLeftRight uses cachedTransform, so Initialize must run before SetDirection.
		cachedTransform = transform;

		ReleaseAtlas();
		this.atlas = AtlasManager.Instance.GetAvatarAtlas(model, atlasOption);
		this.atlas.Retain();

		this.dirStatus.Set(true, true);
		this.prevDirStatus.Set(this.dirStatus);

		// A null atlasOption means no forced adult rendering.
		var isForceAdult = atlasOption != null && atlasOption.IsForceAdult;

		this.partsRenderer = GetComponent<AvatarPartsRenderer>();
		this.partsRenderer.Initialize(model, this.atlas, isForceAdult);


		// Parts stay hidden until OnControlReady, so nothing is drawn before the atlas is packed.
		SetVisible(false);

		this.onReady = OnControlReady;
		
	}

	/// <summary>
	/// atlas is also cleared here, so IsReady is false afterwards until a new atlas is assigned.
	/// </summary>
	private void ReleaseAtlas()
	{
		if(atlas == null)
			return;
		atlas.RemovePackedCallback(OnControlReady);
		atlas.Release();
		atlas = null;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		ReleaseAtlas();
	}

	protected void OnControlReady()
	{
		this.partsRenderer.SetAvatarSprites();
		SetVisible(true);
	}

	protected void SetVisible(bool visible)
	{
		this.partsRenderer.SetVisible(visible);
	}

	public void SetColor(Color color)
	{
		this.partsRenderer.SetColor(color);
	}

	public void SetDirection(bool isFront, bool isLeft)
	{
		this.dirStatus.Set(isFront, isLeft);
		this.DirectionUpdate();
	}

	protected void DirectionUpdate(bool force = false)
	{
		ChangeOfUpDown(force);
		ChangeOfLeftRight();
		this.prevDirStatus.Set(this.dirStatus);
	}

	protected virtual void ChangeOfUpDown(bool force)
	{
		var isFront = this.dirStatus.IsFront;
		var prevIsRear = this.prevDirStatus.IsFront;

		if(force || isFront != prevIsRear)
			this.partsRenderer.ChangeAnimationSprite(isFront);
	}

	protected virtual void ChangeOfLeftRight()
	{
		// x is positive when the front and left flags agree (both true or both false) and negative
		// otherwise; only the sign of the local scale changes.
		var xSign = (this.dirStatus.IsFront ? 1.0f : -1.0f) * (this.dirStatus.IsLeft ? 1.0f : -1.0f);
		var scale = cachedTransform.localScale;
		scale.x = xSign * Mathf.Abs(scale.x);
		cachedTransform.localScale = scale;
	}

	
	/// <summary>
	/// Only records the request; overrides apply it and call this so that OnEnable can replay it
	/// later.
	/// </summary>
	public virtual void ChangeAnimation(AnimationRequest request)
	{
		this.animRequest = request;
	}

	/// <summary>
	/// Re-applies the stored request on re-enable; this is skipped until Initialize has set a
	/// model.
	/// </summary>
	void OnEnable()
	{
		if (modelData == null)
			return;
		ChangeAnimation(this.animRequest);
	}
}

/// <summary>
/// The count is static and shared by all avatars; it returns to zero only when an NGUIAvatarCounter
/// instance runs LateUpdate.
/// </summary>
public class NGUIAvatarCounter : MonoBehaviour {
	static int count = 0;
	public static int Count {
		get {
			return count;
		}
	}
	public static void Increase () {
		count++;
	}

	static void Clear () {
		count = 0;
	}

	void LateUpdate () {
		Clear ();
	}
}

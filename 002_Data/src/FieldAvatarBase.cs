/*
 * Field-side avatar object that holds one avatar atlas through Retain and Release, draws it
 * through an AvatarPartsRenderer, and tracks facing direction. Initialize drops any held atlases,
 * then fetches and retains a new atlas from AtlasManager. Sprites are set once that atlas is
 * ready, either immediately or through its PackedCallback. Reload retains a second atlas in
 * replaceTempAtlas and swaps it in only when it is ready, so the old atlas stays in use until
 * then. Direction changes switch front or back sprites only when the front flag changes, and they
 * mirror the x scale from the front and left flags.
 */
using UnityEngine;
using System;

public class FieldAvatarBase : FieldObject 
{
	/// <summary>
	/// Set in Awake. GroundPoint and the Position and Scale setters need Awake to have run first.
	/// </summary>
	Transform cachedTransform;

	[SerializeField, ReadOnly]
	float alpha;

	protected AvatarModel modelData;
	protected AvatarAtlas atlas;
	protected AvatarAtlas replaceTempAtlas;
	protected bool replaceWithEffect;

	protected AvatarPartsRenderer partsRenderer;

	[SerializeField, ReadOnly]
	protected Avatar.DirectionStatus dirStatus = new Avatar.DirectionStatus();
	[SerializeField, ReadOnly]
	protected Avatar.DirectionStatus prevDirStatus = new Avatar.DirectionStatus();

	#region Properties
	public override bool IsFront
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

	public Vector2 Position
	{
		get
		{
			if (cachedTransform == null)
			{
				Debug.LogWarning (modelData.name + "'s cachedTransform is null.");
				return Vector2.zero;
			}

			// Only x and y are exposed; the setter keeps the transform's existing z.
			return cachedTransform.position;
		}
        set
        {
            cachedTransform.position = new Vector3(value.x, value.y, cachedTransform.position.z);
        }
	}

    public Vector2 Scale
	{
		get
		{
			if (cachedTransform == null)
			{
				Debug.LogWarning (modelData.name + "'s cachedTransform is null.");
				return Vector2.one;
			}

            // Returns the local scale, whose x is negative whenever ChangeOfLeftRight has mirrored
            // the avatar.
            return cachedTransform.localScale;
		}
        set
        {
            cachedTransform.localScale = new Vector3(value.x, value.y, cachedTransform.localScale.z);
        }
	}

    public float Alpha
    {
        get
        {
            return alpha;
        }
        set
        {
            // Writes the value into the colour of each SpriteRenderer that Util.GetAllComponents
            // finds on this object; renderers added later keep their own alpha.
            alpha = value;
            foreach (var sr in Util.GetAllComponents<SpriteRenderer>(this.gameObject))
            {
                SetAlpha(sr, alpha);
            }
        }
    }

	/// <summary>
	/// Color is a struct, so it is read, changed and assigned back for the change to reach the
	/// renderer.
	/// </summary>
	private void SetAlpha(SpriteRenderer sr, float alpha){
		var color = sr.color;
		color.a = alpha;
		sr.color = color;
	}
	

	public override Vector3 GroundPoint
	{
		get
		{
			return cachedTransform.position;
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

	public AvatarPartsRenderer PartsRenderer
	{
		get
		{
			return partsRenderer;
		}
	}



	/// <summary>
	/// Write-only. If the avatar is ready, the callback runs now; otherwise it is stored as the
	/// atlas's PackedCallback, which requires atlas to be set.
	/// </summary>
	public Action onReady
	{
		set
		{
			var callback = value;
			if (this.IsReady)
			{
				TryCall(callback);
			}
			else
			{
				atlas.PackedCallback = callback;
			}
		}
	}

	protected void TryCall(Action callback)
	{
		if(callback != null)
		{
			callback();
		}
	}

	public virtual bool IsReady
	{
		get
		{
			// Counts as ready only once a model is set and the current atlas reports ready;
			// replaceTempAtlas is not considered.
			return modelData != null && atlas != null && atlas.IsReady;
		}
	}
	#endregion

	#region MonoBehaviour

	public override void Awake()
	{
		base.Awake();
		cachedTransform = gameObject.transform;
		// Going through the Alpha setter forces every found sprite renderer to full opacity at
		// start.
		this.Alpha = 1.0f;
	}

	#endregion

	#region Initializer
	public virtual void Initialize(AvatarModel model)
	{
		gameObject.SetActive (true);

		this.modelData = model;

		// Any previous atlas and pending replacement are released first, with their pending
		// callbacks removed, so repeated Initialize calls keep retain counts balanced.
		ReleaseAtlas();
		ReleaseRepalaceTempAtlas();
		this.atlas = AtlasManager.Instance.GetAvatarAtlas(model);
		this.atlas.Retain();

		// Starts facing front and left with prev equal to current, so the first SetDirection
		// switches sprites only if the front flag differs.
		this.dirStatus.Set(true, true);
		this.prevDirStatus.Set(this.dirStatus);

		this.partsRenderer = GetComponent<AvatarPartsRenderer>();
		this.partsRenderer.Initialize(model, this.atlas);
		// OnControlReady sets the sprites now if the atlas is ready, or later when it is packed.
		this.onReady = OnControlReady;
	}

	/// <summary>
	/// modelData is replaced at once, while atlas keeps the old atlas until the new one is ready.
	/// </summary>
	public void Reload(AvatarModel model, bool withEffect = false)
	{
		this.modelData = model;
        this.replaceWithEffect = withEffect;

		// The new atlas is retained before the earlier pending one is released. A second Reload
		// before the first completes drops the first replacement and its callback.
		var newTempAtlas = AtlasManager.Instance.GetAvatarAtlas(this.modelData);
		newTempAtlas.Retain();
		ReleaseRepalaceTempAtlas();
		this.replaceTempAtlas = newTempAtlas;

		if(this.replaceTempAtlas.IsReady)
		{
			OnControlReloadReady();
		}
		else
		{
			this.replaceTempAtlas.PackedCallback = OnControlReloadReady;
		}
	}

	void ReleaseAtlas()
	{
		if(atlas == null)
			return;
		// OnControlReady is unhooked before release so that later packing of this atlas does not
		// redraw this avatar; atlas itself is not cleared here, and the callers reassign it.
		atlas.RemovePackedCallback(OnControlReady);
		atlas.Release();
	}

	void ReleaseRepalaceTempAtlas()
	{
		if(replaceTempAtlas == null)
			return;
		replaceTempAtlas.RemovePackedCallback(OnControlReloadReady);
		replaceTempAtlas.Release();
		replaceTempAtlas = null;
	}
	
	/// <summary>
	/// Releases both the current and the pending atlas so their retain counts drop with this
	/// object.
	/// </summary>
	protected virtual void OnDestroy()
	{
		ReleaseAtlas();
		ReleaseRepalaceTempAtlas();
	}

	#endregion

	#region Event
	protected void OnControlReady()
	{
		this.PartsRenderer.SetAvatarSprites();
	}

	/// <summary>
	/// Completes a Reload: the old atlas is released and the temporary one becomes current. The
	/// renderer is then re-initialised and redrawn, and the growth effect is spawned under this
	/// transform when it was requested.
	/// </summary>
	protected void OnControlReloadReady()
	{
		ReleaseAtlas();

		this.atlas = this.replaceTempAtlas;
		this.replaceTempAtlas = null;

		this.PartsRenderer.Initialize(modelData, this.atlas);
		this.PartsRenderer.SetAvatarSprites();

        if (this.replaceWithEffect)
        {
            var prefab = SharedPrefab.Find("EffectGrowth");
            prefab.InstantiateTo<SimpleParticleEffect>(this.cachedTransform);
        }
	}
	#endregion

	#region LateUpdate

	protected virtual void LateUpdate()
	{
		ChangeLayerByAttribute();
	}

	/// <summary>
	/// Runs every LateUpdate and only calls UpdateOrders.
	/// </summary>
	public void ChangeLayerByAttribute()
	{
		UpdateOrders();
	}
	#endregion

	#region Direction


	public void SetDirection(bool isFront, bool isLeft)
	{
		this.dirStatus.Set(isFront, isLeft);
		this.DirectionUpdate();
	}

	/// <summary>
	/// Enables or disables each 2D box, circle, edge and polygon collider on this object itself,
	/// not on its children.
	/// </summary>
	public void SetColliderActive(bool flag)
	{
		// 移動のColliderを有効化・無効化
		foreach(var collider in this.gameObject.GetComponents<BoxCollider2D>()) 
			collider.SetEnabled(flag);
		foreach(var collider in this.gameObject.GetComponents<CircleCollider2D>())
			collider.SetEnabled(flag);
		foreach(var collider in this.gameObject.GetComponents<EdgeCollider2D>())
			collider.SetEnabled(flag);
		foreach(var collider in this.gameObject.GetComponents<PolygonCollider2D>())
			collider.SetEnabled(flag);	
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
		// prevIsRear holds prevDirStatus.IsFront. Sprites change only when it differs from the
		// current front flag or force is set.
		var prevIsRear = this.prevDirStatus.IsFront;

		if(force || isFront != prevIsRear)
			this.partsRenderer.ChangeAnimationSprite(isFront);
	}

	protected virtual void ChangeOfLeftRight()
	{
		// Example: front and left gives +1, front and right -1, back and left -1, back and right
		// +1. The size of x is kept and only its sign changes.
		var xSign = (this.dirStatus.IsFront ? 1.0f : -1.0f) * (this.dirStatus.IsLeft ? 1.0f : -1.0f);
        var scale = Scale;
        scale.x = xSign * Mathf.Abs(scale.x);
        Scale = scale;
	}

	#endregion
}

/*
 * Base behaviour for placed facilities. The Model setter keeps the grid position and direction in
 * step with the FacilityModel, both by applying its saved transform and by writing the live
 * transform back. Dimensions and local UVs swap axes when the facility faces Back. MoveStart and
 * MoveEnd bracket a drag: they raise sorting order, hide avatars, run a blink effect that tracks
 * whether the spot is placeable, and then undo all of it. Avatar link and unlink set work
 * assignment, work history and the avatar label.
 */
using System;
using System.Collections.Generic;
using Model;
using ZaldeTia;
using UnityEngine;

public abstract class FacilityBase : TileObject
{
	protected FacilityBase()
	{
	}

	public MstFacility MstData
	{
		get
		{
			// Null whenever no model is set, and most checks below treat that as "not allowed".
			return (!(this.Model == null)) ? this.Model.MstFacility : null;
		}
	}

	public FacilityModel Model
	{
		get
		{
			return this._facilityModel;
		}
		set
		{
			this._facilityModel = value;
			if (value != null)
			{
				// Setting a model hooks its creation callback. The model's saved grid position and
				// direction are then applied at once, unless the model is unset.
				this._facilityModel.onCreated = new Action(this.OnModelCreated);
				this.ApplyModelTransform();
			}
		}
	}

	public virtual bool IsMovable()
	{
		if (this.MstData == null)
		{
			return false;
		}
		// A model that is still new cannot be moved, whatever the master data says.
		if (this.Model.IsNew)
		{
			return false;
		}
		return this.MstData.Movable;
	}

	public bool IsMoving()
	{
		return this.isMoving;
	}

	public virtual bool IsStandBy()
	{
		return true;
	}

	public override bool IsPutbackable()
	{
		if (this.MstData == null)
		{
			return false;
		}
		// During layout editing, a facility can be put back only if it is movable and sold in the
		// shop. Outside editing, only decorations can be put back.
		if (IngameController.Layout.EditTarget != null)
		{
			return this.MstData.Movable && MstShop.FindByFacilityID(this.MstData.Id) != null;
		}
		return this.MstData.IsDecoration;
	}

	public override GridUV GetGridSize()
	{
		if (this.MstData == null)
		{
			return new GridUV(1, 1);
		}
		GridUV gridUV = new GridUV(this.MstData.SizeU, this.MstData.SizeV);
		if (this.Direction == FacilityModel.Direction.Back)
		{
			// Facing Back swaps the footprint. For example, a size of 3×2 becomes 2×3.
			gridUV.UVSwap();
		}
		return gridUV;
	}

	public FacilityCategory Category
	{
		get
		{
			return this.MstData.Category;
		}
	}

	protected virtual void OnModelCreated()
	{
	}

	public virtual void OnChangeRankLevel(int beforeRankLevel, int currentRankLevel)
	{
	}

	public virtual bool IsCallChangeRankLevel()
	{
		return false;
	}

	protected void PlayTapSE()
	{
		if (this.facilityTapSE != string.Empty)
		{
			SingletonBehaviour<SoundManager>.Instance.PlaySound(this.facilityTapSE);
		}
	}

	public override void OnTap(bool isHome)
	{
		this.PlayTapSE();
		base.OnTap(isHome);
	}

	public override void Awake()
	{
		base.Awake();
		// Takes the Animator from the first child, which SwitchMainObject keeps at sibling index
		// 0.
		this.childAnimator = base.gameObject.transform.GetChild(0).GetComponent<Animator>();
		this.AnimatorOptimize();
	}

	private void AnimatorOptimize()
	{
		if (this.childAnimator == null)
		{
			return;
		}
		if (this.childAnimator.runtimeAnimatorController == null)
		{
			// An Animator without a controller is destroyed and nulled. The working and idle
			// animation calls then return early.
			UnityEngine.Object.Destroy(this.childAnimator);
			this.childAnimator = null;
		}
	}

	public virtual Vector3 Position
	{
		get
		{
			return base.transform.position;
		}
		set
		{
			base.transform.position = value;
			// Each move snaps the object to the grid and refreshes the placeable blink.
			this.AdjustGridPosition();
			this.UpdatePutAnimation();
		}
	}

	public virtual void UpdatePutAnimation()
	{
		if (this.isMoving && this.moveEffect != null)
		{
			// While moving, the blink runs when the current spot is placeable and is paused when
			// it is not.
			if (this.IsPutable())
			{
				this.moveEffect.Resume();
			}
			else
			{
				this.moveEffect.Suspend();
			}
		}
	}

	public virtual FacilityModel.Direction Direction
	{
		get
		{
			return (!this.IsFront) ? FacilityModel.Direction.Back : FacilityModel.Direction.Front;
		}
		set
		{
			FacilityModel.Direction direction = value;
			if (direction != FacilityModel.Direction.Front)
			{
				if (direction == FacilityModel.Direction.Back)
				{
					this.SetBack();
				}
			}
			else
			{
				this.SetFront();
			}
		}
	}

	public Vector3 Bottom
	{
		get
		{
			// Gives the world point of the far grid corner (grid point plus size), raised by half
			// a tile height.
			return FarmRoot.Territory.Tiles.UVToWorld(this.GetGridPoint() + this.GetGridSize()) + new Vector3(0f, FarmRoot.Territory.Tiles.TileHeight / 2f);
		}
	}

	protected override GridUV GetLocalUV(GridUV original)
	{
		GridUV gridUV = new GridUV(original);
		if (this.Direction == FacilityModel.Direction.Back)
		{
			gridUV.UVSwap();
		}
		return gridUV;
	}

	protected Path2D GetLocalPath(Path2D original)
	{
		// Builds a new Path2D from the original, with no mirroring for direction.
		return new Path2D(original);
	}

	protected Vector2[] GetLocalPath(Vector2[] original)
	{
		Vector2[] result = original;
		if (this.Direction == FacilityModel.Direction.Back)
		{
			List<Vector2> list = new List<Vector2>();
			for (int i = 0; i < original.Length; i++)
			{
				// For Back, each point is mirrored across the vertical axis. With (3,1), a =
				// (0,1), a2 = 2·((0,1)−(3,1)) = (−6,0), and the result is (−3,1).
				Vector2 a = Vector2.Dot(original[i], Vector2.up) * Vector2.up;
				Vector2 a2 = 2f * (a - original[i]);
				list.Add(original[i] + a2);
			}
			result = list.ToArray();
		}
		return result;
	}

	public void UpdateModelTransform()
	{
		GridUV gridPoint = this.GetGridPoint();
		FacilityModel.Direction direction = this.Direction;
		this.Model.SetTransform(gridPoint.u, gridPoint.v, direction);
	}

	private void ApplyModelTransform()
	{
		if (this.Model.IsUnseted)
		{
			return;
		}
		// Direction is applied before Position. The Position setter's grid adjustment and put
		// check then run with the final orientation.
		this.Direction = this.Model.direction;
		GridUV at = new GridUV(this.Model.U, this.Model.V);
		this.Position = FarmRoot.Territory.Tiles.UVToWorld(at);
	}

	protected virtual AvatarModel GetHandoffButler()
	{
		return AvatarManager.Avatars.GenerateHandoffButlerModel(null);
	}

	protected override AvatarControl LinkAvatar(AvatarModel avatar, bool restore, string overrideAnime, float delaySeconds)
	{
		if (avatar == null)
		{
			return null;
		}
		AvatarControl avatarControl = base.LinkAvatar(avatar, restore, overrideAnime, delaySeconds);
		avatarControl.Assign(true);
		// The second argument is !restore, so restoring a saved assignment passes false, while a
		// fresh link passes true.
		avatar.Assign(AvatarModel.AssignType.Work, !restore);
		IngameController.Instance.IngameUIRoot.UpdateAvatarLabel();
		return avatarControl;
	}

	public override void UnlinkAvatar(AvatarControl control, bool immediate, float delaySeconds)
	{
		if (!this.avatarControls.Contains(control))
		{
			return;
		}
		// Keeps the model before unassigning it, so its work history can be recorded after the
		// control lets go.
		AvatarModel modelData = control.ModelData;
		control.Unassign();
		modelData.Unassign();
		this.UpdateAvatarWorkHistory(modelData);
		IngameController.Instance.IngameUIRoot.UpdateAvatarLabel();
		base.UnlinkAvatar(control, immediate, delaySeconds);
	}

	protected void UpdateAvatarWorkHistory(AvatarModel avatar)
	{
		// No work history is recorded while a layout edit is active. A facility without a
		// mannerism style registers a null id.
		if (IngameController.Layout.EditTarget != null)
		{
			return;
		}
		if (this.HasStyleOfMannerism())
		{
			avatar.RegisterWorkHistory(new int?(this.Model.mstFacilityId));
		}
		else
		{
			avatar.RegisterWorkHistory(default(int?));
		}
	}

	protected virtual bool HasStyleOfMannerism()
	{
		return true;
	}

	public bool IsPutable()
	{
		return FacilityManager.IsPutable(this.MstData, this.GetGridPoint(), this);
	}

	public virtual void MoveStart()
	{
		// Lifts every sprite above the rest of the scene while the facility is dragged.
		this.PullMaxOrder();
		foreach (AvatarControl avatarControl in this.avatarControls)
		{
			avatarControl.gameObject.SetActive(false);
		}
		if (this.moveEffect != null)
		{
			// Any existing blink effect is destroyed immediately, before a new one is added, so at
			// most one remains.
			UnityEngine.Object.DestroyImmediate(this.moveEffect);
		}
		this.moveEffect = base.gameObject.AddComponent<MoveBlinkEffect>();
		this.moveEffect.Play(SingletonBehaviour<FarmRoot>.Instance.MoveEffectParameter);
		SwingTree[] swingTrees = base.gameObject.GetComponentsInChildren<SwingTree>();
		foreach (SwingTree swingTree in swingTrees)
		{
			swingTree.Suspend();
		}
		// UpdatePutAnimation acts only after this flag is set.
		this.isMoving = true;
	}

	public virtual void MoveEnd()
	{
		// Clears any tint left by the blink on the main object's sprites.
		this.ForceResetColor();
		SwingTree[] swingTrees = base.gameObject.GetComponentsInChildren<SwingTree>();
		foreach (SwingTree swingTree in swingTrees)
		{
			swingTree.Resume();
		}
		foreach (AvatarControl avatarControl in this.avatarControls)
		{
			TileObject.RestoreAvatarParameter restoreAvatarParameter = base.GetRestoreAvatarParameter(avatarControl);
			avatarControl.gameObject.SetActive(true);
			// Hidden avatars reappear at the positions that GetRestoreAvatarParameter gives for
			// the new spot.
			avatarControl.transform.position = restoreAvatarParameter.Position;
			avatarControl.FacilityMoveEnd();
		}
		this.UpdateOrders();
		if (this.moveEffect != null)
		{
			this.moveEffect.ForceResetColor();
			UnityEngine.Object.Destroy(this.moveEffect);
			this.moveEffect = null;
		}
		this.isMoving = false;
	}

	public virtual void Remove()
	{
		// Iterates over a copy, because unlinking can remove entries from avatarControls
		// (ActionDecorationFacility's override removes them explicitly).
		List<AvatarControl> list = new List<AvatarControl>(this.avatarControls);
		foreach (AvatarControl control in list)
		{
			this.UnlinkAvatar(control, false, 0f);
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	protected override void SetSortingLayer()
	{
		foreach (SpriteRenderer spriteRenderer in this.renderers)
		{
			// Background sprites go to the caster or ground layer, projection sprites go to the
			// projection layer, and all others go to Default.
			if (this.bgSprites.Contains(spriteRenderer))
			{
				if (this.IsCaster)
				{
					spriteRenderer.sortingLayerName = "FacilityCaster";
				}
				else
				{
					spriteRenderer.sortingLayerName = "FacilityGround";
				}
			}
			else if (this.projectionSprites.Contains(spriteRenderer))
			{
				spriteRenderer.sortingLayerName = "ProjectionToGround";
			}
			else
			{
				spriteRenderer.sortingLayerName = "Default";
			}
		}
	}

	private void PullMaxOrder()
	{
		// Background and projection sprites get the order one below the main sprites (31999 vs
		// 32000), so they still draw underneath.
		this.sortingOrder = 32000;
		foreach (SpriteRenderer spriteRenderer in this.renderers)
		{
			spriteRenderer.sortingLayerName = "Default";
			if (this.bgSprites.Contains(spriteRenderer))
			{
				spriteRenderer.sortingOrder = this.sortingOrder - 1;
			}
			else if (this.projectionSprites.Contains(spriteRenderer))
			{
				spriteRenderer.sortingOrder = this.sortingOrder - 1;
			}
			else
			{
				spriteRenderer.sortingOrder = this.sortingOrder;
			}
		}
		foreach (FieldObject fieldObject in this.children)
		{
			if (fieldObject != null)
			{
				fieldObject.SetOrderInLayer(this.sortingOrder);
			}
			else
			{
				Debug.LogWarning("Child is null!");
			}
		}
		this.SetDepth(-100f);
	}

	[ContextMenu("Print Position")]
	public void PrintPosition()
	{
		GridUV gridPoint = this.GetGridPoint();
		Debug.Log("(" + gridPoint.u + "," + gridPoint.v + ")");
	}

	protected void StartWorkingAnimation()
	{
		if (this.childAnimator == null)
		{
			return;
		}
		if (!this.childAnimator.isInitialized)
		{
			return;
		}
		// Plays Working only when an initialized animator has that state on layer 0. Otherwise the
		// call does nothing.
		if (!this.childAnimator.HasState(0, Animator.StringToHash("Working")))
		{
			return;
		}
		this.childAnimator.Play("Working");
	}

	protected void EndWorkingAnimation()
	{
		if (this.childAnimator == null)
		{
			return;
		}
		if (!this.childAnimator.isInitialized)
		{
			return;
		}
		if (!this.childAnimator.HasState(0, Animator.StringToHash("Idle")))
		{
			return;
		}
		this.childAnimator.Play("Idle");
	}

	protected void SwitchMainObject(GameObject after)
	{
		// The name "facility00" is what ForceResetColor looks up, and sibling index 0 is the child
		// Awake reads the Animator from.
		after.name = "facility00";
		after.SetActive(true);
		after.transform.SetSiblingIndex(0);
	}

	private void ForceResetColor()
	{
		Transform mainObject = base.transform.Find("facility00");
		if (mainObject != null)
		{
			SpriteRenderer[] spriteRenderers = mainObject.GetComponentsInChildren<SpriteRenderer>();
			if (spriteRenderers != null)
			{
				foreach (SpriteRenderer spriteRenderer in spriteRenderers)
				{
					spriteRenderer.color = Color.white;
				}
			}
		}
	}

	public void PlayPutbackEffect()
	{
		MstShop mstShop = MstShop.FindByFacilityID(this.Model.mstFacilityId);
		if (mstShop == null)
		{
			// Throws when the facility has no shop entry, because the returning icon needs the
			// shop's image path.
			throw new Exception("ショップから登録が消えています: MstFacilityId = " + this.Model.mstFacilityId);
		}
		// Spawns the put-back effect at the facility. A decoration icon then homes from the
		// facility's UI point.
		UnityEngine.Object.Instantiate(SharedPrefab.Find("DecoPutBack"), base.transform.position, Quaternion.identity);
		Vector3 uiPoint = SingletonBehaviour<IconLauncher>.Instance.WorldToUIPoint(base.transform);
		SingletonBehaviour<IconLauncher>.Instance.CreateHomingDecorationIcon(uiPoint, mstShop.ImagePath, 1);
	}

	[SerializeField]
	protected List<SpriteRenderer> projectionSprites = new List<SpriteRenderer>();

	private FacilityModel _facilityModel = new FacilityModel();

	protected Animator childAnimator;

	private bool isMoving;

	private MoveBlinkEffect moveEffect;

	protected const int amount = 1;

	/// <summary>
	/// An empty string means tapping plays no sound.
	/// </summary>
	public string facilityTapSE = string.Empty;
}

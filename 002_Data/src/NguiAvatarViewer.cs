/*
 * Builds and refreshes a layered 2D avatar from asset bundles. Initialize attaches a UI2DSprite to
 * each named bone child of the front rig, and of the back rig when back display is on. UpdateView
 * then starts a coroutine that loads textures into those sprites. The coroutine compares the
 * current AvatarModel with a clone of the last fully loaded one and requests only the body parts
 * and costume that changed. It counts each applied or skipped sprite in loadCount until the total
 * reaches 45 with the back rig or 25 without. A generation counter, shared by UpdateView, the
 * coroutine and every loader callback, stops older runs from touching sprites once a newer update
 * starts.
 */
using UnityEngine;
using System.Collections;
using Model;

/// <summary>
/// Holds one set of sprite slots per rig, plus the state that decides what the next load may skip;
/// Initialize must run before UpdateView because the loader and the slots are set there.
/// </summary>
public class NguiAvatarViewer : MonoBehaviour {

	/// <summary>
	/// Set back to Front at the start of each parts load; nothing else in this class reads it.
	/// </summary>
	public AvatarModel.Resource.DisplayDirection display = AvatarModel.Resource.DisplayDirection.Front;
	private AvatarModel avatar;

	/// <summary>
	/// Setting this property only stores the model; the sprites change on the next UpdateView call,
	/// which can also take the model as its argument.
	/// </summary>
	public AvatarModel AvatarModel
	{
		set { avatar = value; }
		get { return avatar; }
	}

	/// <summary>
	/// Clone of the avatar as it was when the last run finished; part and costume checks compare
	/// against it, and setting it to null makes every part load again.
	/// </summary>
	private AvatarModel oldAvatar;

	#region Sprites
	/// <summary>
	/// Front rig slots, filled by Initialize by adding a UI2DSprite to fixed child paths under
	/// AvatarFront.
	/// </summary>
	[SerializeField] private UI2DSprite body;
	[SerializeField] private UI2DSprite armL;
	[SerializeField] private UI2DSprite armR;
	[SerializeField] private UI2DSprite LegL;
	[SerializeField] private UI2DSprite LegR;

	[SerializeField] private UI2DSprite head;
	[SerializeField] private UI2DSprite eyeL;
	[SerializeField] private UI2DSprite eyeR;
	[SerializeField] private UI2DSprite eyebrow;
	[SerializeField] private UI2DSprite mouth;
	[SerializeField] private UI2DSprite beard;
	[SerializeField] private UI2DSprite frontHair;
	[SerializeField] private UI2DSprite backHair;

	/// <summary>
	/// Back rig slots under AvatarBack, filled only when Initialize is given back = true.
	/// </summary>
	[SerializeField] private UI2DSprite bbody;
	[SerializeField] private UI2DSprite barmL;
	[SerializeField] private UI2DSprite barmR;
	[SerializeField] private UI2DSprite bLegL;
	[SerializeField] private UI2DSprite bLegR;

	[SerializeField] private UI2DSprite bhead;
	[SerializeField] private UI2DSprite bbeard;
	[SerializeField] private UI2DSprite bfrontHair;
	[SerializeField] private UI2DSprite bbackHair;

	/// <summary>
	/// Costume slots; the hood uses two front sprites, hoodFF and hoodBF, and one back sprite,
	/// hoodBB.
	/// </summary>
	[SerializeField] private UI2DSprite topsL;
	[SerializeField] private UI2DSprite topsR;
	[SerializeField] private UI2DSprite topsB;
	[SerializeField] private UI2DSprite topsC;
	[SerializeField] private UI2DSprite glass;
	[SerializeField] private UI2DSprite hat;
	[SerializeField] private UI2DSprite btmsL;
	[SerializeField] private UI2DSprite btmsR;
	[SerializeField] private UI2DSprite btmsC;
	[SerializeField] private UI2DSprite skirt;
	[SerializeField] private UI2DSprite hoodFF;
	[SerializeField] private UI2DSprite hoodBF;

	[SerializeField] private UI2DSprite btopsL;
	[SerializeField] private UI2DSprite btopsR;
	[SerializeField] private UI2DSprite btopsB;
	[SerializeField] private UI2DSprite btopsC;
	[SerializeField] private UI2DSprite bglass;
	[SerializeField] private UI2DSprite bhat;
	[SerializeField] private UI2DSprite bbtmsL;
	[SerializeField] private UI2DSprite bbtmsR;
	[SerializeField] private UI2DSprite bbtmsC;
	[SerializeField] private UI2DSprite bskirt;
	[SerializeField] private UI2DSprite hoodBB;
	#endregion

	/// <summary>
	/// Shared loader instance taken in Initialize.
	/// </summary>
	private AssetBundleLoader loader;
	/// <summary>
	/// Chooses which of the two completion totals IsLoadEnd waits for.
	/// </summary>
	private bool displayBack;

	#region Loading
	// load終了チェック用
	const int FRONT_COUNT = 25;
	/// <summary>
	/// ALL_COUNT sums every SetSprite target across both rigs: body and head 12, eyes 2, eyebrow 1,
	/// mouth 1, beard 2, hair 4 and costume 23. FRONT_COUNT is the front-only share of the same
	/// targets: 13 body sprites plus 12 costume sprites.
	/// </summary>
	const int ALL_COUNT = 45;
	/// <summary>
	/// Raised by SetSprite for each sprite actually set, and in bulk by the loaders for each part
	/// skipped or cleared; reset to 0 at the start of each coroutine run.
	/// </summary>
	[SerializeField] int loadCount;
	/// <summary>
	/// Raised by each UpdateView call. Runs and loader callbacks started for an older value do nothing.
	/// </summary>
	private int loadGeneration;
	/// <summary>
	/// Generation of the last run that reached the end of LoadAvatarView; when it differs from
	/// loadGeneration, the previous run was cut short.
	/// </summary>
	private int finishedGeneration;
	#endregion

	/// <summary>
	/// Must be called before UpdateView. FindChild returns null for a missing path, so each of
	/// these lines throws a NullReferenceException if the prefab lacks the named child.
	/// </summary>
	public void Initialize(bool back = true)
	{
		loader = AssetBundleLoader.Instance;
		displayBack = back;

		// Sprite作成
		body = this.gameObject.transform.FindChild("AvatarFront/Bone_root/Bone_body/b_0_body_000_00").gameObject.AddComponent<UI2DSprite>();
		armL = this.gameObject.transform.FindChild("AvatarFront/Bone_root/Bone_body/Bone_arm_L/b_0_arm_000_00_L").gameObject.AddComponent<UI2DSprite>();
		armR = this.gameObject.transform.FindChild("AvatarFront/Bone_root/Bone_body/Bone_arm_R/b_0_arm_000_00_R").gameObject.AddComponent<UI2DSprite>();
		LegL = this.gameObject.transform.FindChild("AvatarFront/Bone_root/Bone_hip/Bone_leg_L/b_0_leg_000_00_L").gameObject.AddComponent<UI2DSprite>();
		LegR = this.gameObject.transform.FindChild("AvatarFront/Bone_root/Bone_hip/Bone_leg_R/b_0_leg_000_00_R").gameObject.AddComponent<UI2DSprite>();

		head = this.gameObject.transform.FindChild("AvatarFront/Bone_root/Bone_body/Bone_head/b_0_head_000_00").gameObject.AddComponent<UI2DSprite>();
		eyeL = this.gameObject.transform.FindChild("AvatarFront/Bone_root/Bone_body/Bone_head/m_0_eye_000_00_L").gameObject.AddComponent<UI2DSprite>();
		eyeR = this.gameObject.transform.FindChild("AvatarFront/Bone_root/Bone_body/Bone_head/m_0_eye_000_00_R").gameObject.AddComponent<UI2DSprite>();
		eyebrow = this.gameObject.transform.FindChild("AvatarFront/Bone_root/Bone_body/Bone_head/m_0_eyebrow_000_00").gameObject.AddComponent<UI2DSprite>();
		mouth = this.gameObject.transform.FindChild("AvatarFront/Bone_root/Bone_body/Bone_head/m_0_mouth_000_00").gameObject.AddComponent<UI2DSprite>();
		beard = this.gameObject.transform.FindChild("AvatarFront/Bone_root/Bone_body/Bone_head/m_0_beard_000_00").gameObject.AddComponent<UI2DSprite>();
		frontHair = this.gameObject.transform.FindChild("AvatarFront/Bone_root/Bone_body/Bone_head/m_0_hair_000_00_F").gameObject.AddComponent<UI2DSprite>();
		backHair = this.gameObject.transform.FindChild("AvatarFront/Bone_root/Bone_body/Bone_head/m_0_hair_000_00_B").gameObject.AddComponent<UI2DSprite>();
		// The back body and head slots are looked up only when back display is wanted.
		if (displayBack)
		{
			bbody = this.gameObject.transform.FindChild("AvatarBack/Bone_root/Bone_body/b_1_body_000_00").gameObject.AddComponent<UI2DSprite>();
			barmL = this.gameObject.transform.FindChild("AvatarBack/Bone_root/Bone_body/Bone_arm_L/b_1_arm_000_00_L").gameObject.AddComponent<UI2DSprite>();
			barmR = this.gameObject.transform.FindChild("AvatarBack/Bone_root/Bone_body/Bone_arm_R/b_1_arm_000_00_R").gameObject.AddComponent<UI2DSprite>();
			bLegL = this.gameObject.transform.FindChild("AvatarBack/Bone_root/Bone_hip/Bone_leg_L/b_1_leg_000_00_L").gameObject.AddComponent<UI2DSprite>();
			bLegR = this.gameObject.transform.FindChild("AvatarBack/Bone_root/Bone_hip/Bone_leg_R/b_1_leg_000_00_R").gameObject.AddComponent<UI2DSprite>();

			bhead = this.gameObject.transform.FindChild("AvatarBack/Bone_root/Bone_body/Bone_head/b_1_head_000_00").gameObject.AddComponent<UI2DSprite>();
			bbeard = this.gameObject.transform.FindChild("AvatarBack/Bone_root/Bone_body/Bone_head/m_1_beard_000_00").gameObject.AddComponent<UI2DSprite>();
			bfrontHair = this.gameObject.transform.FindChild("AvatarBack/Bone_root/Bone_body/Bone_head/m_1_hair_000_00_F").gameObject.AddComponent<UI2DSprite>();
			bbackHair = this.gameObject.transform.FindChild("AvatarBack/Bone_root/Bone_body/Bone_head/m_1_hair_000_00_B").gameObject.AddComponent<UI2DSprite>();
		}
		// Front costume slots are looked up on every call, whatever the back setting.
		topsL = this.gameObject.transform.FindChild("AvatarFront/Bone_root/Bone_body/Bone_arm_L/m_0_tops_000_00_L").gameObject.AddComponent<UI2DSprite>();
		topsR = this.gameObject.transform.FindChild("AvatarFront/Bone_root/Bone_body/Bone_arm_R/m_0_tops_000_00_R").gameObject.AddComponent<UI2DSprite>();
		topsB = this.gameObject.transform.FindChild("AvatarFront/Bone_root/Bone_body/m_0_tops_000_00_B").gameObject.AddComponent<UI2DSprite>();
		topsC = this.gameObject.transform.FindChild("AvatarFront/Bone_root/Bone_body/m_0_tops_000_00_C").gameObject.AddComponent<UI2DSprite>();
		glass = this.gameObject.transform.FindChild("AvatarFront/Bone_root/Bone_body/Bone_head/m_0_glass_000_00").gameObject.AddComponent<UI2DSprite>();
		hat = this.gameObject.transform.FindChild("AvatarFront/Bone_root/Bone_body/Bone_head/m_0_hat_000_00").gameObject.AddComponent<UI2DSprite>();
		btmsL = this.gameObject.transform.FindChild("AvatarFront/Bone_root/Bone_hip/Bone_leg_L/m_0_btms_000_00_L").gameObject.AddComponent<UI2DSprite>();
		btmsR = this.gameObject.transform.FindChild("AvatarFront/Bone_root/Bone_hip/Bone_leg_R/m_0_btms_000_00_R").gameObject.AddComponent<UI2DSprite>();
		btmsC = this.gameObject.transform.FindChild("AvatarFront/Bone_root/Bone_hip/m_0_btms_000_00_C").gameObject.AddComponent<UI2DSprite>();
		skirt = this.gameObject.transform.FindChild("AvatarFront/Bone_root/Bone_hip/m_0_skirt_000_00").gameObject.AddComponent<UI2DSprite>();
		hoodFF = this.gameObject.transform.FindChild("AvatarFront/Bone_root/Bone_body/Bone_head/m_0_hood_000_00_F").gameObject.AddComponent<UI2DSprite>();
		hoodBF = this.gameObject.transform.FindChild("AvatarFront/Bone_root/Bone_body/Bone_head/m_0_hood_000_00_B").gameObject.AddComponent<UI2DSprite>();
		if (displayBack)
		{
			btopsL = this.gameObject.transform.FindChild("AvatarBack/Bone_root/Bone_body/Bone_arm_L/m_1_tops_000_00_L").gameObject.AddComponent<UI2DSprite>();
			btopsR = this.gameObject.transform.FindChild("AvatarBack/Bone_root/Bone_body/Bone_arm_R/m_1_tops_000_00_R").gameObject.AddComponent<UI2DSprite>();
			btopsB = this.gameObject.transform.FindChild("AvatarBack/Bone_root/Bone_body/m_1_tops_000_00_B").gameObject.AddComponent<UI2DSprite>();
			btopsC = this.gameObject.transform.FindChild("AvatarBack/Bone_root/Bone_body/m_1_tops_000_00_C").gameObject.AddComponent<UI2DSprite>();
			bglass = this.gameObject.transform.FindChild("AvatarBack/Bone_root/Bone_body/Bone_head/m_1_glass_000_00").gameObject.AddComponent<UI2DSprite>();
			bhat = this.gameObject.transform.FindChild("AvatarBack/Bone_root/Bone_body/Bone_head/m_1_hat_000_00").gameObject.AddComponent<UI2DSprite>();
			bbtmsL = this.gameObject.transform.FindChild("AvatarBack/Bone_root/Bone_hip/Bone_leg_L/m_1_btms_000_00_L").gameObject.AddComponent<UI2DSprite>();
			bbtmsR = this.gameObject.transform.FindChild("AvatarBack/Bone_root/Bone_hip/Bone_leg_R/m_1_btms_000_00_R").gameObject.AddComponent<UI2DSprite>();
			bbtmsC = this.gameObject.transform.FindChild("AvatarBack/Bone_root/Bone_hip/m_1_btms_000_00_C").gameObject.AddComponent<UI2DSprite>();
			bskirt = this.gameObject.transform.FindChild("AvatarBack/Bone_root/Bone_hip/m_1_skirt_000_00").gameObject.AddComponent<UI2DSprite>();
			hoodBB = this.gameObject.transform.FindChild("AvatarBack/Bone_root/Bone_body/Bone_head/m_1_hood_000_00_B").gameObject.AddComponent<UI2DSprite>();
		}
	}

	// 前にあるパーツほど値が大きく
	private int ConversionFromZtoDepth(UI2DSprite sprite)
	{
		// Maps the local z offset to an NGUI depth: z = -0.05 gives 5 and z = 0.1 gives -10, so
		// more negative z draws on top. The cast truncates toward zero, so z = -0.057 also gives
		// 5.
		return (int)(sprite.transform.localPosition.z * -100);
	}

	/// <summary>
	/// Passing null keeps the current avatar, so a caller can set the model through the AvatarModel
	/// property and then refresh.
	/// </summary>
	public void UpdateView(AvatarModel model = null)
	{
		if (model != null)
		{
			avatar = model;
		}

		// A gender change drops the baseline, so every part reloads instead of being compared with
		// the other gender's parts.
		if (oldAvatar != null && oldAvatar.gender != avatar.gender)
		{
			oldAvatar = null;
		}

		// A run that has not finished may have applied only some parts, so everything reloads.
		if (finishedGeneration != loadGeneration)
		{
			oldAvatar = null;
		}

		// Each call starts a separate coroutine. Older runs and their callbacks stop once a newer
		// call is made, and loadCount is reset at the start of each run.
		loadGeneration++;
		// The new run waits one frame before checking its generation, so when several calls arrive
		// in the same frame only the last run does any loading.
		StartCoroutine(LoadAvatarView());
	}

	private IEnumerator LoadAvatarView()
	{
		// Captures the generation this run belongs to; each later check compares it with the field
		// to see whether UpdateView has been called again.
		int generation = loadGeneration;
		yield return null;
		if (generation != loadGeneration)
		{
			yield break;
		}

		// Counting starts after the one-frame wait; the parts and costume loaders then add to it,
		// either directly or from their callbacks.
		loadCount = 0;

		LoadAvatarParts ();

		LoadCostume();

		// Polls once per frame. If a texture is missing, SetSprite does not count it and the total
		// is never reached, so the loop runs until a newer UpdateView makes it exit, and that
		// unfinished generation forces a full reload next time.
		while (!IsLoadEnd())
		{
			yield return null;
			if (generation != loadGeneration)
			{
				yield break;
			}
		}

		// Set only after every slot has been counted, so the baseline describes a view whose parts
		// were all applied; recording the generation marks this run as complete.
		oldAvatar = avatar.Clone();
		finishedGeneration = generation;

		Debug.Log("viewer load end");
	}

	/// <summary>
	/// Requests each body part category whose trait differs from oldAvatar; for an unchanged
	/// category it adds the number of sprites that category would have set, so the total still adds
	/// up.
	/// </summary>
	private void LoadAvatarParts()
	{
		display = AvatarModel.Resource.DisplayDirection.Front;
		// Each callback compares this captured value with loadGeneration and returns before
		// touching sprites if a newer run has started.
		int generation = loadGeneration;

		#region Face
		// The face covers two bundles, body and head, which together set 12 sprites; the else
		// branch adds the same 12 when the face trait is unchanged.
		if (avatar.traits.IsChangedPart(oldAvatar, Model.MstAvatarTrait.Categories.Face))
		{
			BindAssetPath bodyBindAssetPath = avatar.resource.BaseBindAssetPath();
			loader.Load<BindAsset>(bodyBindAssetPath.assetPath, bindAsset =>
				{
					if (generation != loadGeneration) return;
					var paths = bodyBindAssetPath.partsPathList;
					string message = ErrorHint(bodyBindAssetPath.assetPath);

					// Each front sprite is paired with its back twin; with the back rig off,
					// SetSprite ignores the null back slot and does not count it.
					SetSprite(this.body, BindAssetUtil.GetAsset(bindAsset, paths["b_0_body_000_00"], message) as Texture2D);
					SetSprite(this.bbody, BindAssetUtil.GetAsset(bindAsset, paths["b_1_body_000_00"], message) as Texture2D);

					SetSprite(this.armL, BindAssetUtil.GetAsset(bindAsset, paths["b_0_arm_000_00_L"], message) as Texture2D);
					SetSprite(this.barmL, BindAssetUtil.GetAsset(bindAsset, paths["b_1_arm_000_00_L"], message) as Texture2D);
					SetSprite(this.armR, BindAssetUtil.GetAsset(bindAsset, paths["b_0_arm_000_00_R"], message) as Texture2D);
					SetSprite(this.barmR, BindAssetUtil.GetAsset(bindAsset, paths["b_1_arm_000_00_R"], message) as Texture2D);

					SetSprite(this.LegL, BindAssetUtil.GetAsset(bindAsset, paths["b_0_leg_000_00_L"], message) as Texture2D);
					SetSprite(this.bLegL, BindAssetUtil.GetAsset(bindAsset, paths["b_1_leg_000_00_L"], message) as Texture2D);
					SetSprite(this.LegR, BindAssetUtil.GetAsset(bindAsset, paths["b_0_leg_000_00_R"], message) as Texture2D);
					SetSprite(this.bLegR, BindAssetUtil.GetAsset(bindAsset, paths["b_1_leg_000_00_R"], message) as Texture2D);
				});

			BindAssetPath headBindAssetPath = avatar.resource.HeadBindAssetPath();
			loader.Load<BindAsset>(headBindAssetPath.assetPath, bindAsset =>
				{
					if (generation != loadGeneration) return;
					var paths = headBindAssetPath.partsPathList;
					string message = ErrorHint(headBindAssetPath.assetPath);

					SetSprite(this.head, BindAssetUtil.GetAsset(bindAsset, paths["b_0_head_000_00"], message) as Texture2D);
					SetSprite(this.bhead, BindAssetUtil.GetAsset(bindAsset, paths["b_1_head_000_00"], message) as Texture2D);
				});
		}
		else
		{
			loadCount += 12;
		}
		#endregion

		#region Eye
		// Left and right eyes come from separate bundles with one front sprite each, and the back
		// rig has no eye slots.
		if (avatar.traits.IsChangedPart(oldAvatar, Model.MstAvatarTrait.Categories.Eye))
		{
			BindAssetPath eyeLBindAssetPath = avatar.resource.EyeLBindAssetPath();
			loader.Load<BindAsset>(eyeLBindAssetPath.assetPath, bindAsset =>
				{
					if (generation != loadGeneration) return;
					var paths = eyeLBindAssetPath.partsPathList;
					string message = ErrorHint(eyeLBindAssetPath.assetPath);

					SetSprite(this.eyeL, BindAssetUtil.GetAsset(bindAsset, paths["m_0_eye_000_00_L"], message) as Texture2D);
				});

			BindAssetPath eyeRBindAssetPath = avatar.resource.EyeRBindAssetPath();
			loader.Load<BindAsset>(eyeRBindAssetPath.assetPath, bindAsset =>
				{
					if (generation != loadGeneration) return;
					var paths = eyeRBindAssetPath.partsPathList;
					string message = ErrorHint(eyeRBindAssetPath.assetPath);

					SetSprite(this.eyeR, BindAssetUtil.GetAsset(bindAsset, paths["m_0_eye_000_00_R"], message) as Texture2D);
				});
		}
		else
		{
			loadCount += 2;
		}
		#endregion

		#region EyeBrow
		// The eyebrow and the mouth each set one front sprite with no back twin, so an unchanged
		// one adds 1.
		if (avatar.traits.IsChangedPart(oldAvatar, Model.MstAvatarTrait.Categories.EyeBrow))
		{
			BindAssetPath eyebrowBindAssetPath = avatar.resource.EyebrowAssetPath();
			loader.Load<BindAsset>(eyebrowBindAssetPath.assetPath, bindAsset =>
				{
					if (generation != loadGeneration) return;
					var paths = eyebrowBindAssetPath.partsPathList;
					string message = ErrorHint(eyebrowBindAssetPath.assetPath);

					SetSprite(this.eyebrow, BindAssetUtil.GetAsset(bindAsset, paths["m_0_eyebrow_000_00"], message) as Texture2D);
				});
		}
		else
		{
			loadCount ++;
		}
		#endregion

		#region Mouth
		if (avatar.traits.IsChangedPart(oldAvatar, Model.MstAvatarTrait.Categories.Mouth))
		{
			BindAssetPath mouthBindAssetPath = avatar.resource.MouthAssetPath();
			loader.Load<BindAsset>(mouthBindAssetPath.assetPath, bindAsset =>
				{
					if (generation != loadGeneration) return;
					var paths = mouthBindAssetPath.partsPathList;
					string message = ErrorHint(mouthBindAssetPath.assetPath);

					SetSprite(this.mouth, BindAssetUtil.GetAsset(bindAsset, paths["m_0_mouth_000_00"], message) as Texture2D);
				});
		}
		else
		{
			loadCount ++;
		}
		#endregion

		#region Beard
		// Non-male avatars never load a beard. Their slots are counted as done and both beard
		// sprites are cleared.
		if (avatar.IsMale)
		{
			// A male avatar's beard reloads only if its trait changed; otherwise its two slots are
			// counted as done.
			if (avatar.traits.IsChangedPart(oldAvatar, Model.MstAvatarTrait.Categories.Beard))
			{
				BindAssetPath beardBindAssetPath = avatar.resource.BeardBindAssetPath();
				loader.Load<BindAsset>(beardBindAssetPath.assetPath, bindAsset =>
					{
						if (generation != loadGeneration) return;
						var paths = beardBindAssetPath.partsPathList;
						string message = ErrorHint(beardBindAssetPath.assetPath);

						SetSprite(this.beard, BindAssetUtil.GetAsset(bindAsset, paths["m_0_beard_000_00"], message) as Texture2D);
						SetSprite(this.bbeard, BindAssetUtil.GetAsset(bindAsset, paths["m_1_beard_000_00"], message) as Texture2D);
					});
			}
			else
			{
				loadCount += 2;
			}
		}
		else
		{
			// Both the front and the back beard are cleared here.
			beard.sprite2D = null;
			bbeard.sprite2D = null;
			loadCount += 2;
		}
		#endregion

		#region Hair
		// Front and back hair are separate traits and bundles, each setting a front and a back
		// sprite. For example, if only the back hair changed, f_changed is false and b_changed is
		// true, so the back hair bundle is requested and the unchanged front hair adds 2.
		bool f_changed = avatar.traits.IsChangedPart(oldAvatar, Model.MstAvatarTrait.Categories.FrontHair);
		bool b_changed = avatar.traits.IsChangedPart(oldAvatar, Model.MstAvatarTrait.Categories.BackHair);
		if (f_changed && b_changed)
		{
			BindAssetPath frontHairBindAssetPath = avatar.resource.FrontHairBindAssetPath();
			loader.Load<BindAsset>(frontHairBindAssetPath.assetPath, bindAsset =>
				{
					if (generation != loadGeneration) return;
					var paths = frontHairBindAssetPath.partsPathList;
					string message = ErrorHint(frontHairBindAssetPath.assetPath);

					SetSprite(this.frontHair, BindAssetUtil.GetAsset(bindAsset, paths["m_0_hair_000_00_F"], message) as Texture2D);
					SetSprite(this.bfrontHair, BindAssetUtil.GetAsset(bindAsset, paths["m_1_hair_000_00_F"], message) as Texture2D);
				});

			BindAssetPath backHairBindAssetPath = avatar.resource.BackHairBindAssetPath();
			loader.Load<BindAsset>(backHairBindAssetPath.assetPath, bindAsset =>
				{
					if (generation != loadGeneration) return;
					var paths = backHairBindAssetPath.partsPathList;
					string message = ErrorHint(backHairBindAssetPath.assetPath);

					SetSprite(this.backHair, BindAssetUtil.GetAsset(bindAsset, paths["m_0_hair_000_00_B"], message) as Texture2D);
					SetSprite(this.bbackHair, BindAssetUtil.GetAsset(bindAsset, paths["m_1_hair_000_00_B"], message) as Texture2D);
				});
		}
		else if (f_changed && !b_changed)
		{
			BindAssetPath frontHairBindAssetPath = avatar.resource.FrontHairBindAssetPath();
			loader.Load<BindAsset>(frontHairBindAssetPath.assetPath, bindAsset =>
				{
					if (generation != loadGeneration) return;
					var paths = frontHairBindAssetPath.partsPathList;
					string message = ErrorHint(frontHairBindAssetPath.assetPath);

					SetSprite(this.frontHair, BindAssetUtil.GetAsset(bindAsset, paths["m_0_hair_000_00_F"], message) as Texture2D);
					SetSprite(this.bfrontHair, BindAssetUtil.GetAsset(bindAsset, paths["m_1_hair_000_00_F"], message) as Texture2D);
				});

			loadCount += 2;
		}
		else if (!f_changed && b_changed)
		{
			BindAssetPath backHairBindAssetPath = avatar.resource.BackHairBindAssetPath();
			loader.Load<BindAsset>(backHairBindAssetPath.assetPath, bindAsset =>
				{
					if (generation != loadGeneration) return;
					var paths = backHairBindAssetPath.partsPathList;
					string message = ErrorHint(backHairBindAssetPath.assetPath);

					SetSprite(this.backHair, BindAssetUtil.GetAsset(bindAsset, paths["m_0_hair_000_00_B"], message) as Texture2D);
					SetSprite(this.bbackHair, BindAssetUtil.GetAsset(bindAsset, paths["m_1_hair_000_00_B"], message) as Texture2D);
				});

			loadCount += 2;
		}
		else
		{
			// Neither hair changed, so all four hair sprites count as done.
			loadCount += 4;
		}
		#endregion
	}

	private void LoadCostume()
	{
		// The callback reads this master record's Display entries to decide which costume slots to
		// fill.
		var mc = avatar.costume.Mst;
		int generation = loadGeneration;
		// When neither the costume id nor the color id changed, the current costume sprites stay
		// and all 23 costume slots are counted; the hair keeps the enabled state that the last
		// loaded costume set.
		if (!IsChangeCostume())
		{
			loadCount += 23;
			return;
		}

		BindAssetPath bindAssetPath = avatar.resource.CostumeBindAssetPath();
		// All costume pieces come from one bundle. Display entries 0 to 10 select hat, glass, tops
		// L, R, C and B, bottoms L, R and C, skirt and hood. An entry whose text is "1" loads that
		// piece, and any other value clears its sprites and counts them as done.
		loader.Load<BindAsset>(bindAssetPath.assetPath, bindAsset =>
			{
				if (generation != loadGeneration) return;
				var paths = bindAssetPath.partsPathList;
				string message = ErrorHint(bindAssetPath.assetPath);

				// For example, if entry 0 is "1" and entry 1 is "0", SetSprite sets and counts the
				// hat sprites, while the glass sprites are cleared and 2 is added directly.
				if (mc.Display[0].ToString() == "1")
				{
					SetSprite(this.hat, BindAssetUtil.GetAsset(bindAsset, paths["m_0_hat_000_00"], message) as Texture2D);
					SetSprite(this.bhat, BindAssetUtil.GetAsset(bindAsset, paths["m_1_hat_000_00"], message) as Texture2D);
				}
				else
				{
					hat.sprite2D = null;
					bhat.sprite2D = null;
					loadCount += 2;
				}

				if (mc.Display[1].ToString() == "1")
				{
					SetSprite(this.glass, BindAssetUtil.GetAsset(bindAsset, paths["m_0_glass_000_00"], message) as Texture2D);
					SetSprite(this.bglass, BindAssetUtil.GetAsset(bindAsset, paths["m_1_glass_000_00"], message) as Texture2D);
				}
				else
				{
					glass.sprite2D = null;
					bglass.sprite2D = null;
					loadCount += 2;
				}

				if (mc.Display[2].ToString() == "1")
				{
					SetSprite(this.topsL, BindAssetUtil.GetAsset(bindAsset, paths["m_0_tops_000_00_L"], message) as Texture2D);
					SetSprite(this.btopsL, BindAssetUtil.GetAsset(bindAsset, paths["m_1_tops_000_00_L"], message) as Texture2D);
				}
				else
				{
					topsL.sprite2D = null;
					btopsL.sprite2D = null;
					loadCount += 2;
				}

				if (mc.Display[3].ToString() == "1")
				{
					SetSprite(topsR, BindAssetUtil.GetAsset(bindAsset, paths["m_0_tops_000_00_R"], message) as Texture2D);
					SetSprite(btopsR, BindAssetUtil.GetAsset(bindAsset, paths["m_1_tops_000_00_R"], message) as Texture2D);
				}
				else
				{
					topsR.sprite2D = null;
					btopsR.sprite2D = null;
					loadCount += 2;
				}

				if (mc.Display[4].ToString() == "1")
				{
					SetSprite(topsC, BindAssetUtil.GetAsset(bindAsset, paths["m_0_tops_000_00_C"], message) as Texture2D);
					SetSprite(btopsC, BindAssetUtil.GetAsset(bindAsset, paths["m_1_tops_000_00_C"], message) as Texture2D);
				}
				else
				{
					topsC.sprite2D = null;
					btopsC.sprite2D = null;
					loadCount += 2;
				}

				if (mc.Display[5].ToString() == "1")
				{
					SetSprite(this.topsB, BindAssetUtil.GetAsset(bindAsset, paths["m_0_tops_000_00_B"], message) as Texture2D);
					SetSprite(this.btopsB, BindAssetUtil.GetAsset(bindAsset, paths["m_1_tops_000_00_B"], message) as Texture2D);
				}
				else
				{
					topsB.sprite2D = null;
					btopsB.sprite2D = null;
					loadCount += 2;
				}

				if (mc.Display[6].ToString() == "1")
				{
					SetSprite(this.btmsL, BindAssetUtil.GetAsset(bindAsset, paths["m_0_btms_000_00_L"], message) as Texture2D);
					SetSprite(this.bbtmsL, BindAssetUtil.GetAsset(bindAsset, paths["m_1_btms_000_00_L"], message) as Texture2D);
				}
				else
				{
					btmsL.sprite2D = null;
					bbtmsL.sprite2D = null;
					loadCount += 2;
				}

				if (mc.Display[7].ToString() == "1")
				{
					SetSprite(btmsR, BindAssetUtil.GetAsset(bindAsset, paths["m_0_btms_000_00_R"], message) as Texture2D);
					SetSprite(bbtmsR, BindAssetUtil.GetAsset(bindAsset, paths["m_1_btms_000_00_R"], message) as Texture2D);
				}
				else
				{
					btmsR.sprite2D = null;
					bbtmsR.sprite2D = null;
					loadCount += 2;
				}

				if (mc.Display[8].ToString() == "1")
				{
					SetSprite(this.btmsC, BindAssetUtil.GetAsset(bindAsset, paths["m_0_btms_000_00_C"], message) as Texture2D);
					SetSprite(this.bbtmsC, BindAssetUtil.GetAsset(bindAsset, paths["m_1_btms_000_00_C"], message) as Texture2D);
				}
				else
				{
					btmsC.sprite2D = null;
					bbtmsC.sprite2D = null;
					loadCount += 2;
				}

				if (mc.Display[9].ToString() == "1")
				{
					SetSprite(this.skirt, BindAssetUtil.GetAsset(bindAsset, paths["m_0_skirt_000_00"], message) as Texture2D);
					SetSprite(this.bskirt, BindAssetUtil.GetAsset(bindAsset, paths["m_1_skirt_000_00"], message) as Texture2D);
				}
				else
				{
					skirt.sprite2D = null;
					bskirt.sprite2D = null;
					loadCount += 2;
				}

				// The hood has three slots, so its cleared branch adds 3, making the costume share
				// 10 pairs plus 3, which is 23.
				if (mc.Display[10].ToString() == "1")
				{
					SetSprite(hoodFF, BindAssetUtil.GetAsset(bindAsset, paths["m_0_hood_000_00_F"], message) as Texture2D);
					SetSprite(hoodBF, BindAssetUtil.GetAsset(bindAsset, paths["m_0_hood_000_00_B"], message) as Texture2D);
					SetSprite(hoodBB, BindAssetUtil.GetAsset(bindAsset, paths["m_1_hood_000_00_B"], message) as Texture2D);

					// The hood covers the hair, so all four hair sprites are disabled. They are
					// enabled again when a costume hides the hood.
					this.frontHair.enabled = false;
					this.backHair.enabled = false;
					this.bfrontHair.enabled = false;
					this.bbackHair.enabled = false;
				}
				else
				{
					hoodFF.sprite2D = null;
					hoodBF.sprite2D = null;
					hoodBB.sprite2D = null;
					loadCount += 3;

					this.frontHair.enabled = true;
					this.backHair.enabled = true;
					this.bfrontHair.enabled = true;
					this.bbackHair.enabled = true;
				}
			});
	}
		
	/// <summary>
	/// Builds the message passed to BindAssetUtil.GetAsset with each lookup; it ends with the
	/// bundle path, so a missing part can be traced to its asset.
	/// </summary>
	private string ErrorHint(string assetPath)
	{
		return string.Format("AssetBundleのBindAvatarを実行してください {0}", assetPath);
	}

	/// <summary>
	/// A sprite is set and counted only when both the slot and the texture are non-null; if either
	/// is null, the sprite stays unchanged and loadCount stays short. Sprite.Create uses the whole
	/// texture with its pivot at the bottom-left corner.
	/// </summary>
	void SetSprite(UI2DSprite sprite, Texture2D setTexture, int depth = 1)
	{
		if (sprite != null && setTexture != null)
		{
			// One count per slot, which is the unit ALL_COUNT and FRONT_COUNT are expressed in.
			loadCount++;

			sprite.sprite2D = Sprite.Create(setTexture,
				new Rect(0, 0, setTexture.width, setTexture.height), Vector2.zero);
			// Depth comes from the slot's z position in the rig, not from the part, so layering
			// follows the prefab.
			sprite.depth = ConversionFromZtoDepth(sprite);

			SetDimensions(sprite);
		}
	}

	/// <summary>
	/// Resizes the widget to the sprite's pixel size; for example, a 128 x 256 texture gives a 128
	/// x 256 widget, and the int casts drop any fraction.
	/// </summary>
	private void SetDimensions(UI2DSprite sprite)
	{
		if (sprite.sprite2D != null)
		{
			sprite.SetDimensions((int)sprite.sprite2D.rect.size.x, (int)sprite.sprite2D.rect.size.y);
		}
	}

	/// <summary>
	/// A null baseline counts as changed, so the first run and every reset run load the costume.
	/// </summary>
	private bool IsChangeCostume()
	{
		if (oldAvatar == null)
		{
			return true;
		}
		// A difference in either the costume id or its color id reloads the whole costume bundle.
		return  oldAvatar.costume.mstCostumeId      != avatar.costume.mstCostumeId
			||  oldAvatar.costume.mstCostumeColorId != avatar.costume.mstCostumeColorId;
	}

	/// <summary>
	/// Uses &gt;= rather than ==. Skipped branches add their full counts with both rigs included,
	/// so with the back rig off the count can pass 25; for example, an unchanged face adds 12
	/// although only 6 front body sprites exist.
	/// </summary>
	private bool IsLoadEnd()
	{
		if ((displayBack && loadCount >= ALL_COUNT) || (!displayBack && loadCount >= FRONT_COUNT))
		{
			return true;
		}
		return false;
	}
}

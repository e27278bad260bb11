/*
 * Holds one avatar's identity, family links, age, abilities, costume, work history and appearance,
 * plus the rules built on them. The flat `trait` list, indexed by Traits.Protocol, stores trait
 * and colour ids. Traits turns that list into Gene objects the first time Genes is read, and its
 * update methods then write each edit to both the genes and the list. Resource reads the parent's
 * genes and costume to build asset paths and object names. Age comes from the birthday and the
 * configured game-year length. Calls to the server return promises, and local fields change only
 * in their Done callbacks.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UniRx;
using UniPromise;
using CompareExtension;
using Api;

/// <summary>
/// The nested Resource and Traits objects keep a `parent` reference to this instance and read its
/// gender, trait list, costume and genes on every call, so they must belong to the avatar whose
/// data they describe.
/// </summary>
public class AvatarModel
{
	/// <summary>
	/// GenderPrefix treats any value other than Male as female and writes "f" into asset paths.
	/// </summary>
	public enum Gender
	{
		Male = 0,
		Female,
	}

	/// <summary>
	/// Only Voyaging is tested, by IsVoyaging. Assign sets it for trade voyages, and both Assign
	/// and Unassign set it back to Unassigned otherwise.
	/// </summary>
	public enum State
	{
		Unassigned = 0,
		Voyaging = 1,
	}

	/// <summary>
	/// IsChildOf accepts only Local avatars. Adopted is the only value with its own property,
	/// IsAdopted.
	/// </summary>
	public enum Origin
	{
		Local = 0, //ユーザー対象
		Foreign,   //リスト化させるNPC対象
		Npc,       //リスト化させないNPC対象 
		Adopted,   //養子
	}

	/// <summary>
	/// Starts at 1. Assign gives TradeVoyage and Deco their own branches and treats Work and any
	/// other value as ordinary work.
	/// </summary>
	public enum AssignType
	{
		Work = 1,
		TradeVoyage,
		Deco
	};

	/// <summary>
	/// Raw ability points. Several derived rates divide by the outer workableAgeMin constant (10),
	/// so changing that age limit also changes these rates.
	/// </summary>
	public class Ability
	{
		public enum Type
		{
			None = 0,
			Personality,
			Intelligence,
			Vitality,
			Charm,
			Favorite
		}

		public int personality;
		public int intelligence;
		public int vitality;
		public int charm;
		public int favorite;

		public const int dropCharmPoint = 1;
		public const int lowerLimitCharm = 1;

		/// <summary>
		/// Weighted sum of two stats using the facility's construction multipliers. For example,
		/// vitality 30 × 1.5 + intelligence 20 × 0.5 gives 55.
		/// </summary>
		public double ConstrucitonPower(Model.MstFacility facility)
		{
			var construction = facility.Construction;
			return this.vitality * construction.VitalityMultiplier + this.intelligence * construction.IntelligenceMultiplier;
		}

		/// <summary>
		/// Intelligence is cast to float before dividing, so 50 gives 0.5 rather than an integer 0.
		/// </summary>
		public float WorkEfficiency
		{
			get
			{
				return (float)intelligence / 100;
			}
		}

		public float WorkVelocity
		{
			get
			{
				// (100 + intelligence) / 10 is integer division, done before the float division.
				// Intelligence 25 gives 125 / 10 = 12, then 1.2. Any intelligence from 20 to 29
				// therefore gives the same 1.2.
				return (100 + intelligence) / AvatarModel.workableAgeMin / 10f;
			}
		}

		public int RecoverConcentration
		{
			get
			{
				// Charm 35 gives 3. Charm below 10 gives 0, which the next line raises to the
				// floor of 1.
				int point = this.charm / AvatarModel.workableAgeMin;
				if (point < 1) point = 1;
				return point;
			}
		}
	}

	/// <summary>
	/// Stores costume and colour ids and caches the master rows that match them. The cached rows
	/// are looked up again whenever the ids change.
	/// </summary>
	public class Costume
	{
		public int mstCostumeId;
		public int mstCostumeColorId;

		/// <summary>
		/// Cached master rows. The getters below reload them whenever the cached row's Id no longer
		/// matches the id field.
		/// </summary>
		Model.MstCostume mstCostume;
		Model.MstCostumeColor mstCostumeColor;

		public Costume()
		{
			this.mstCostumeId = 0;
			this.mstCostumeColorId = 0;
		}

		public Costume(Costume other)
		{
			this.mstCostumeId = other.mstCostumeId;
			this.mstCostumeColorId = other.mstCostumeColorId;
		}

		/// <summary>
		/// The getter loads on first use and again when mstCostumeId was written directly, as Clone
		/// and ChangeCostume do, so a stale cached row is never returned. Setting a row also stores
		/// its Id. Setting null clears the cache but keeps the old id, so the next read loads that
		/// id again.
		/// </summary>
		public Model.MstCostume Mst
		{
			get
			{
				if (this.mstCostume == null)
				{
					return this.mstCostume = Game.Mst.Costumes.FetchById(this.mstCostumeId);
				}
				else if (this.mstCostume.Id != this.mstCostumeId)
				{
					return this.mstCostume = Game.Mst.Costumes.FetchById(this.mstCostumeId);
				}
				else
				{
					return this.mstCostume;
				}
			}

			set
			{
				this.mstCostume = value;
				if (mstCostume != null) { this.mstCostumeId = mstCostume.Id; }
			}
		}

		/// <summary>
		/// Works the same way as Mst, but for the colour id and the colour master table.
		/// </summary>
		public Model.MstCostumeColor Color
		{
			get
			{
				if (this.mstCostumeColor == null)
				{
					return this.mstCostumeColor = Game.Mst.CostumeColors.FetchById(this.mstCostumeColorId);
				}
				else if (this.mstCostumeColor.Id != this.mstCostumeColorId)
				{
					return this.mstCostumeColor = Game.Mst.CostumeColors.FetchById(this.mstCostumeColorId);
				}
				else
				{
					return this.mstCostumeColor;
				}
			}

			set
			{
				this.mstCostumeColor = value;
				if (mstCostumeColor != null) { this.mstCostumeColorId = mstCostumeColor.Id; }
			}
		}

		/// <summary>
		/// Compares only the two ids. Cached rows are not consulted, so an unloaded costume can
		/// equal a loaded one.
		/// </summary>
		public bool IsSameCostume(Costume costume)
		{
			int mstCostumeId = costume.mstCostumeId;
			if (this.mstCostumeId != mstCostumeId)
			{
				return false;
			}
			int mstCostumeColorId = costume.mstCostumeColorId;
			if (this.mstCostumeColorId != mstCostumeColorId)
			{
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// count is the number of work assignments used up, checked against MaxWorkload. The three ids
	/// hold recent facilities, newest first, and RegisterWorkHistory shifts them.
	/// </summary>
	public class Work
	{
		public int count;
		public int? firstMstFacilityId;
		public int? secondMstFacilityId;
		public int? thirdMstFacilityId;

		public Work()
		{
		}

		public void Clear()
		{
			this.count = 0;
			this.firstMstFacilityId = this.secondMstFacilityId = this.thirdMstFacilityId = null;
		}

		/// <summary>
		/// Copies all four fields, including nulls, so the history matches `other` exactly.
		/// </summary>
		public void Overwrite(Work other)
		{
			this.count = other.count;
			this.firstMstFacilityId = other.firstMstFacilityId;
			this.secondMstFacilityId = other.secondMstFacilityId;
			this.thirdMstFacilityId = other.thirdMstFacilityId;
		}
	}

	/// <summary>
	/// Turns the parent's genes and costume into asset bundle paths (assetPath) and, per template
	/// object name, the matching object name for this avatar. Every call reads live parent state,
	/// so results follow the latest trait and costume edits.
	/// </summary>
	public class Resource
	{
		public enum DisplayDirection
		{
			Front = 0,
			Back,
		};

		/// <summary>
		/// Left, Right, Front and Back add "_L", "_R", "_F" and "_B" to object names. Center adds
		/// "_C" only in costume names. None adds nothing.
		/// </summary>
		public enum PathDirection
		{
			None = 0,
			Left,
			Right,
			Front,
			Back,
			Center
		}

		public AvatarModel parent;

		public Resource(AvatarModel avatarModel)
		{
			this.parent = avatarModel;
		}

		/// <summary>
		/// Builds "AvatarTraits/{g}/{parts}/{T}/{g}_{parts}_{T}_{C}", where T is the gene's trait
		/// resource path for the parent's gender and C is its colour resource path. For a male with
		/// parts "eye", the result is "AvatarTraits/m/eye/T/m_eye_T_C". The gene is chosen by
		/// category and option, so Body picks the body gene rather than the face gene.
		/// </summary>
		string GenerateBindAssetPath(string partsName, Model.MstAvatarTrait.Categories category, Traits.Option option = Traits.Option.None)
		{
			var sb = new StringBuilder();
			Traits.Gene gene = parent.traits.FindByMstAvatarTraitCategory(category, option);

			sb.Append("AvatarTraits");
			sb.Append("/");
			sb.Append(GenderPrefix());
			sb.Append("/");
			sb.Append(partsName);
			sb.Append("/");
			sb.Append(gene.MstAvatarTrait.ResourcePath(parent.IsMale));
			sb.Append("/");
			sb.Append(GenderPrefix());
			sb.Append("_");
			sb.Append(partsName);
			sb.Append("_");
			sb.Append(gene.MstAvatarTrait.ResourcePath(parent.IsMale));
			sb.Append("_");
			sb.Append(gene.MstAvatarTraitColor.ResourcePath);
			return sb.ToString();
		}

		/// <summary>
		/// Builds "{g}_{category}_{T}_{C}_{display}_{parts}" plus a direction suffix. Display is
		/// written as the enum's integer, 0 for front and 1 for back. The category name comes from
		/// the trait and depends on the option. This switch has no Center case, so Center and None
		/// add no suffix.
		/// </summary>
		string GenerateBindAssetObjectPath(string partsName,
			Model.MstAvatarTrait.Categories category,
			DisplayDirection display = DisplayDirection.Front,
			PathDirection direction = PathDirection.None,
			Traits.Option option = Traits.Option.None
		)
		{
			Traits.Gene gene = parent.traits.FindByMstAvatarTraitCategory(category, option);
			string categoryName = gene.MstAvatarTrait.CategoryName(option);
			StringBuilder sb = new StringBuilder();
			sb.Append(GenderPrefix());
			sb.Append("_");
			sb.Append(categoryName);
			sb.Append("_");
			sb.Append(gene.MstAvatarTrait.FileNameFormatResourcePath(parent.IsMale));
			sb.Append("_");
			sb.Append(gene.MstAvatarTraitColor.FileNameFormatResourcePath);
			sb.Append("_");
			sb.Append(System.Convert.ToInt32(display));
			sb.Append("_");
			sb.Append(partsName);

			switch (direction)
			{
				case PathDirection.Left:
					sb.Append("_L");
					break;

				case PathDirection.Right:
					sb.Append("_R");
					break;

				case PathDirection.Front:
					sb.Append("_F");
					break;

				case PathDirection.Back:
					sb.Append("_B");
					break;
			}

			return sb.ToString();
		}

		/// <summary>
		/// Face with Option.Body selects the body gene (face trait with face colour), the first
		/// gene Genes builds. Ten objects are mapped: body front and back, plus left and right arms
		/// and legs for both views. The keys are fixed template names, and the values are this
		/// avatar's object names.
		/// </summary>
		public BindAssetPath BaseBindAssetPath()
		{
			BindAssetPath bindAssetPath = new BindAssetPath();
			bindAssetPath.assetPath = GenerateBindAssetPath("base", Model.MstAvatarTrait.Categories.Face, Traits.Option.Body);

			bindAssetPath.AddPartsPath("b_0_body_000_00", GenerateBindAssetObjectPath("body", Model.MstAvatarTrait.Categories.Face, DisplayDirection.Front, PathDirection.None, Traits.Option.Body));
			bindAssetPath.AddPartsPath("b_1_body_000_00", GenerateBindAssetObjectPath("body", Model.MstAvatarTrait.Categories.Face, DisplayDirection.Back, PathDirection.None, Traits.Option.Body));

			bindAssetPath.AddPartsPath("b_0_arm_000_00_L", GenerateBindAssetObjectPath("arm", Model.MstAvatarTrait.Categories.Face, DisplayDirection.Front, PathDirection.Left, Traits.Option.Body));
			bindAssetPath.AddPartsPath("b_0_arm_000_00_R", GenerateBindAssetObjectPath("arm", Model.MstAvatarTrait.Categories.Face, DisplayDirection.Front, PathDirection.Right, Traits.Option.Body));
			bindAssetPath.AddPartsPath("b_1_arm_000_00_L", GenerateBindAssetObjectPath("arm", Model.MstAvatarTrait.Categories.Face, DisplayDirection.Back, PathDirection.Left, Traits.Option.Body));
			bindAssetPath.AddPartsPath("b_1_arm_000_00_R", GenerateBindAssetObjectPath("arm", Model.MstAvatarTrait.Categories.Face, DisplayDirection.Back, PathDirection.Right, Traits.Option.Body));

			bindAssetPath.AddPartsPath("b_0_leg_000_00_L", GenerateBindAssetObjectPath("leg", Model.MstAvatarTrait.Categories.Face, DisplayDirection.Front, PathDirection.Left, Traits.Option.Body));
			bindAssetPath.AddPartsPath("b_0_leg_000_00_R", GenerateBindAssetObjectPath("leg", Model.MstAvatarTrait.Categories.Face, DisplayDirection.Front, PathDirection.Right, Traits.Option.Body));
			bindAssetPath.AddPartsPath("b_1_leg_000_00_L", GenerateBindAssetObjectPath("leg", Model.MstAvatarTrait.Categories.Face, DisplayDirection.Back, PathDirection.Left, Traits.Option.Body));
			bindAssetPath.AddPartsPath("b_1_leg_000_00_R", GenerateBindAssetObjectPath("leg", Model.MstAvatarTrait.Categories.Face, DisplayDirection.Back, PathDirection.Right, Traits.Option.Body));
			return bindAssetPath;
		}

		public BindAssetPath HeadBindAssetPath()
		{
			BindAssetPath bindAssetPath = new BindAssetPath();
			// Face with Option.None selects the head gene, not the body gene, even though both
			// share the same trait and colour ids.
			bindAssetPath.assetPath = GenerateBindAssetPath("head", Model.MstAvatarTrait.Categories.Face);

			bindAssetPath.AddPartsPath("b_0_head_000_00", GenerateBindAssetObjectPath("head", Model.MstAvatarTrait.Categories.Face, DisplayDirection.Front, PathDirection.None));
			bindAssetPath.AddPartsPath("b_1_head_000_00", GenerateBindAssetObjectPath("head", Model.MstAvatarTrait.Categories.Face, DisplayDirection.Back, PathDirection.None));
			return bindAssetPath;
		}

		/// <summary>
		/// When the back hair is a set hairstyle, the front hair objects come from the back hair's
		/// bundle and names. Otherwise the front hair gene supplies both.
		/// </summary>
		public BindAssetPath FrontHairBindAssetPath()
		{
			BindAssetPath bindAssetPath = new BindAssetPath();
			Model.MstAvatarTrait.Categories hairCategory;
			if (parent.traits.FindByMstAvatarTraitCategory(Model.MstAvatarTrait.Categories.BackHair).MstAvatarTrait.SetHair)
			{
				bindAssetPath.assetPath = GenerateBindAssetPath("hair", Model.MstAvatarTrait.Categories.BackHair);
				hairCategory = Model.MstAvatarTrait.Categories.BackHair;
			}
			else
			{
				bindAssetPath.assetPath = GenerateBindAssetPath("hair", Model.MstAvatarTrait.Categories.FrontHair);
				hairCategory = Model.MstAvatarTrait.Categories.FrontHair;
			}

			bindAssetPath.AddPartsPath("m_0_hair_000_00_F", GenerateBindAssetObjectPath("hair", hairCategory, DisplayDirection.Front, PathDirection.Front));
			bindAssetPath.AddPartsPath("m_1_hair_000_00_F", GenerateBindAssetObjectPath("hair", hairCategory, DisplayDirection.Back, PathDirection.Front));
			return bindAssetPath;
		}

		/// <summary>
		/// Uses the front hair's assets only when the front hair is a set and the back hair is not.
		/// A set back hair, on its own or with a set front, and the plain case all use the back
		/// hair gene.
		/// </summary>
		public BindAssetPath BackHairBindAssetPath()
		{
			BindAssetPath bindAssetPath = new BindAssetPath();
			Model.MstAvatarTrait.Categories hairCategory;
			Traits.Gene frontHairGene = parent.traits.FindByMstAvatarTraitCategory(Model.MstAvatarTrait.Categories.FrontHair);
			Traits.Gene backHairGene = parent.traits.FindByMstAvatarTraitCategory(Model.MstAvatarTrait.Categories.BackHair);
			if (backHairGene.MstAvatarTrait.SetHair && frontHairGene.MstAvatarTrait.SetHair)
			{
				bindAssetPath.assetPath = GenerateBindAssetPath("hair", Model.MstAvatarTrait.Categories.BackHair);
				hairCategory = Model.MstAvatarTrait.Categories.BackHair;
			}
			else if (frontHairGene.MstAvatarTrait.SetHair)
			{
				bindAssetPath.assetPath = GenerateBindAssetPath("hair", Model.MstAvatarTrait.Categories.FrontHair);
				hairCategory = Model.MstAvatarTrait.Categories.FrontHair;
			}
			else
			{
				bindAssetPath.assetPath = GenerateBindAssetPath("hair", Model.MstAvatarTrait.Categories.BackHair);
				hairCategory = Model.MstAvatarTrait.Categories.BackHair;
			}

			bindAssetPath.AddPartsPath("m_0_hair_000_00_B", GenerateBindAssetObjectPath("hair", hairCategory, DisplayDirection.Front, PathDirection.Back));
			bindAssetPath.AddPartsPath("m_1_hair_000_00_B", GenerateBindAssetObjectPath("hair", hairCategory, DisplayDirection.Back, PathDirection.Back));
			return bindAssetPath;
		}

		/// <summary>
		/// Each eye has its own gene, with the LeftEye or RightEye option, so the two eyes can
		/// carry different colours. Only a front-view object is mapped.
		/// </summary>
		public BindAssetPath EyeLBindAssetPath()
		{
			BindAssetPath bindAssetPath = new BindAssetPath();
			bindAssetPath.assetPath = GenerateBindAssetPath("eye", Model.MstAvatarTrait.Categories.Eye, Traits.Option.LeftEye);

			bindAssetPath.AddPartsPath("m_0_eye_000_00_L", GenerateBindAssetObjectPath("eye", Model.MstAvatarTrait.Categories.Eye, DisplayDirection.Front, PathDirection.Left, Traits.Option.LeftEye));
			return bindAssetPath;
		}

		public BindAssetPath EyeRBindAssetPath()
		{
			BindAssetPath bindAssetPath = new BindAssetPath();
			bindAssetPath.assetPath = GenerateBindAssetPath("eye", Model.MstAvatarTrait.Categories.Eye, Traits.Option.RightEye);

			bindAssetPath.AddPartsPath("m_0_eye_000_00_R", GenerateBindAssetObjectPath("eye", Model.MstAvatarTrait.Categories.Eye, DisplayDirection.Front, PathDirection.Right, Traits.Option.RightEye));
			return bindAssetPath;
		}

		/// <summary>
		/// Eyebrows and mouth map only a front-view object. Beard, below, maps front and back.
		/// </summary>
		public BindAssetPath EyebrowAssetPath()
		{
			BindAssetPath bindAssetPath = new BindAssetPath();
			bindAssetPath.assetPath = GenerateBindAssetPath("eyebrow", Model.MstAvatarTrait.Categories.EyeBrow);

			bindAssetPath.AddPartsPath("m_0_eyebrow_000_00", GenerateBindAssetObjectPath("eyebrow", Model.MstAvatarTrait.Categories.EyeBrow, DisplayDirection.Front, PathDirection.None));
			return bindAssetPath;
		}

		public BindAssetPath MouthAssetPath()
		{
			BindAssetPath bindAssetPath = new BindAssetPath();
			bindAssetPath.assetPath = GenerateBindAssetPath("mouth", Model.MstAvatarTrait.Categories.Mouth);

			bindAssetPath.AddPartsPath("m_0_mouth_000_00", GenerateBindAssetObjectPath("mouth", Model.MstAvatarTrait.Categories.Mouth, DisplayDirection.Front, PathDirection.None));
			return bindAssetPath;
		}

		public BindAssetPath BeardBindAssetPath()
		{
			BindAssetPath bindAssetPath = new BindAssetPath();
			bindAssetPath.assetPath = GenerateBindAssetPath("beard", Model.MstAvatarTrait.Categories.Beard);

			bindAssetPath.AddPartsPath("m_0_beard_000_00", GenerateBindAssetObjectPath("beard", Model.MstAvatarTrait.Categories.Beard, DisplayDirection.Front, PathDirection.None));
			bindAssetPath.AddPartsPath("m_1_beard_000_00", GenerateBindAssetObjectPath("beard", Model.MstAvatarTrait.Categories.Beard, DisplayDirection.Back, PathDirection.None));
			return bindAssetPath;
		}

		/// <summary>
		/// Baby hair uses a fixed trait "000" and only the front hair's colour. A colour file part
		/// "03" gives "b_hair_000_03_0_hair_F".
		/// </summary>
		public string BabyHairName()
		{
			string hairColor = parent.traits.FindByMstAvatarTraitCategory(Model.MstAvatarTrait.Categories.FrontHair).MstAvatarTraitColor.FileNameFormatResourcePath;
			return "b_hair_000_" + hairColor + "_0_hair_F";
		}

		public string BabyMouthName()
		{
			return "b_mouth_000_00_0_mouth";
		}

		/// <summary>
		/// The name is fixed per gender: "00" for male and "01" for any other gender. The back
		/// variant below differs only in display digit 1.
		/// </summary>
		public string BabyFrontCostumeName()
		{
			if (parent.IsMale)
			{
				return "b_costume_000_00_0_tops_C";
			}
			else
			{
				return "b_costume_000_01_0_tops_C";
			}
		}

		public string BabyBackCostumeName()
		{
			if (parent.IsMale)
			{
				return "b_costume_000_00_1_tops_C";
			}
			else
			{
				return "b_costume_000_01_1_tops_C";
			}
		}

		/// <summary>
		/// Each flag on the costume master row adds a front (m_0) and back (m_1) object. The hood
		/// instead adds three: the front view's front and back layers and the back view's back
		/// layer. Reading parent.costume.Mst may load the master row.
		/// </summary>
		public BindAssetPath CostumeBindAssetPath()
		{
			var costumeBindAssetPath = new BindAssetPath();
			Model.MstCostume mstCostume = parent.costume.Mst;

			costumeBindAssetPath.assetPath = GenerateCostumeBindAssetPath();

			if (mstCostume.IsHat)
			{
				costumeBindAssetPath.AddPartsPath("m_0_hat_000_00", GenerateCostumeBindAAssetObjectPath("hat", DisplayDirection.Front, PathDirection.None));
				costumeBindAssetPath.AddPartsPath("m_1_hat_000_00", GenerateCostumeBindAAssetObjectPath("hat", DisplayDirection.Back, PathDirection.None));
			}

			if (mstCostume.IsGlass)
			{
				costumeBindAssetPath.AddPartsPath("m_0_glass_000_00", GenerateCostumeBindAAssetObjectPath("glass", DisplayDirection.Front, PathDirection.None));
				costumeBindAssetPath.AddPartsPath("m_1_glass_000_00", GenerateCostumeBindAAssetObjectPath("glass", DisplayDirection.Back, PathDirection.None));
			}

			if (mstCostume.IsTopsL)
			{
				costumeBindAssetPath.AddPartsPath("m_0_tops_000_00_L", GenerateCostumeBindAAssetObjectPath("tops", DisplayDirection.Front, PathDirection.Left));
				costumeBindAssetPath.AddPartsPath("m_1_tops_000_00_L", GenerateCostumeBindAAssetObjectPath("tops", DisplayDirection.Back, PathDirection.Left));
			}

			if (mstCostume.IsTopsR)
			{
				costumeBindAssetPath.AddPartsPath("m_0_tops_000_00_R", GenerateCostumeBindAAssetObjectPath("tops", DisplayDirection.Front, PathDirection.Right));
				costumeBindAssetPath.AddPartsPath("m_1_tops_000_00_R", GenerateCostumeBindAAssetObjectPath("tops", DisplayDirection.Back, PathDirection.Right));
			}

			if (mstCostume.IsTopsC)
			{
				costumeBindAssetPath.AddPartsPath("m_0_tops_000_00_C", GenerateCostumeBindAAssetObjectPath("tops", DisplayDirection.Front, PathDirection.Center));
				costumeBindAssetPath.AddPartsPath("m_1_tops_000_00_C", GenerateCostumeBindAAssetObjectPath("tops", DisplayDirection.Back, PathDirection.Center));
			}

			if (mstCostume.IsTopsB)
			{
				costumeBindAssetPath.AddPartsPath("m_0_tops_000_00_B", GenerateCostumeBindAAssetObjectPath("tops", DisplayDirection.Front, PathDirection.Back));
				costumeBindAssetPath.AddPartsPath("m_1_tops_000_00_B", GenerateCostumeBindAAssetObjectPath("tops", DisplayDirection.Back, PathDirection.Back));
			}

			if (mstCostume.IsBottomsL)
			{
				costumeBindAssetPath.AddPartsPath("m_0_btms_000_00_L", GenerateCostumeBindAAssetObjectPath("btms", DisplayDirection.Front, PathDirection.Left));
				costumeBindAssetPath.AddPartsPath("m_1_btms_000_00_L", GenerateCostumeBindAAssetObjectPath("btms", DisplayDirection.Back, PathDirection.Left));
			}

			if (mstCostume.IsBottomsR)
			{
				costumeBindAssetPath.AddPartsPath("m_0_btms_000_00_R", GenerateCostumeBindAAssetObjectPath("btms", DisplayDirection.Front, PathDirection.Right));
				costumeBindAssetPath.AddPartsPath("m_1_btms_000_00_R", GenerateCostumeBindAAssetObjectPath("btms", DisplayDirection.Back, PathDirection.Right));
			}

			if (mstCostume.IsBottomsC)
			{
				costumeBindAssetPath.AddPartsPath("m_0_btms_000_00_C", GenerateCostumeBindAAssetObjectPath("btms", DisplayDirection.Front, PathDirection.Center));
				costumeBindAssetPath.AddPartsPath("m_1_btms_000_00_C", GenerateCostumeBindAAssetObjectPath("btms", DisplayDirection.Back, PathDirection.Center));
			}

			if (mstCostume.IsSkirt)
			{
				costumeBindAssetPath.AddPartsPath("m_0_skirt_000_00", GenerateCostumeBindAAssetObjectPath("skirt", DisplayDirection.Front, PathDirection.None));
				costumeBindAssetPath.AddPartsPath("m_1_skirt_000_00", GenerateCostumeBindAAssetObjectPath("skirt", DisplayDirection.Back, PathDirection.None));
			}

			if (mstCostume.IsHood)
			{
				costumeBindAssetPath.AddPartsPath("m_0_hood_000_00_F", GenerateCostumeBindAAssetObjectPath("hood", DisplayDirection.Front, PathDirection.Front));
				costumeBindAssetPath.AddPartsPath("m_0_hood_000_00_B", GenerateCostumeBindAAssetObjectPath("hood", DisplayDirection.Front, PathDirection.Back));
				costumeBindAssetPath.AddPartsPath("m_1_hood_000_00_B", GenerateCostumeBindAAssetObjectPath("hood", DisplayDirection.Back, PathDirection.Back));
			}

			return costumeBindAssetPath;
		}

		/// <summary>
		/// Builds "AvatarTraits/{g}/costume/{P}/{g}_costume_{P}_{C}". When the colour's resource
		/// path is null, "0" is written in place of C.
		/// </summary>
		string GenerateCostumeBindAssetPath()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("AvatarTraits");
			sb.Append("/");
			sb.Append(GenderPrefix());
			sb.Append("/");
			sb.Append("costume");
			sb.Append("/");
			sb.Append(parent.costume.Mst.ResourcePath);
			sb.Append("/");
			sb.Append(GenderPrefix());
			sb.Append("_");
			sb.Append("costume");
			sb.Append("_");
			sb.Append(parent.costume.Mst.ResourcePath);

			if (parent.costume.Color.ResourcePath != null)
			{
				sb.Append("_");
				sb.Append(parent.costume.Color.ResourcePath);
			}
			else
			{
				sb.Append("_");
				sb.Append("0");
			}

			return sb.ToString();
		}

		/// <summary>
		/// Names use the costume and colour ResourcePrefix rather than ResourcePath. Display is
		/// written explicitly as "1" for back and "0" otherwise. Unlike the trait version, Center
		/// adds "_C".
		/// </summary>
		string GenerateCostumeBindAAssetObjectPath(string partsName, DisplayDirection display = DisplayDirection.Front, PathDirection direction = PathDirection.None)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(GenderPrefix());
			sb.Append("_");
			sb.Append("costume");
			sb.Append("_");
			sb.Append(parent.costume.Mst.ResourcePrefix);
			sb.Append("_");
			sb.Append(parent.costume.Color.ResourcePrefix);
			sb.Append("_");

			if (display == DisplayDirection.Back)
			{
				sb.Append("1");
			}
			else
			{
				sb.Append("0");
			}

			sb.Append("_");
			sb.Append(partsName);

			switch (direction)
			{
				case PathDirection.Left:
					sb.Append("_L");
					break;

				case PathDirection.Right:
					sb.Append("_R");
					break;

				case PathDirection.Front:
					sb.Append("_F");
					break;

				case PathDirection.Back:
					sb.Append("_B");
					break;
				case PathDirection.Center:
					sb.Append("_C");
					break;
			}

			return sb.ToString();
		}

		string GenderPrefix()
		{
			return parent.gender != Gender.Male ? "f" : "m";
		}
	}

	/// <summary>
	/// A gene-level view of the parent's flat trait list. The update methods change Gene objects
	/// and the matching Protocol slots together, so both stay in step for saving and for crystal
	/// cost checks.
	/// </summary>
	public class Traits
	{
		public enum Option
		{
			None = 0,
			Body,
			RightEye,
			LeftEye,
		}

		// APIのDNA変更で送るプロトコルの数
		public static int ProtocolCount => (int)Protocol.HairColor + 1;

		/// <summary>
		/// Each value is an index into parent.trait. Face through Beard (0–6) hold trait ids, and
		/// FaceColor through HairColor (7–11) hold colour ids. ProtocolCount is HairColor + 1,
		/// which is 12, so a member added after HairColor would not be counted.
		/// </summary>
		public enum Protocol
		{
			Face = 0,
			Eye,
			Mouth,
			FrontHair,
			BackHair,
			EyeBrow,
			Beard,
			FaceColor,
			LeftEyeColor,
			RightEyeColor,
			MouthColor,
			HairColor
		}

		/// <summary>
		/// Pairs a trait id and a colour id with an option that tells apart genes sharing a
		/// category (body or head face, left or right eye).
		/// </summary>
		public class Gene
		{
			/// <summary>
			/// The only way to set the ids directly. After creation they change only through the
			/// MstAvatarTrait and MstAvatarTraitColor setters.
			/// </summary>
			public static Gene Generate(int traitId, int colorId, Option option = Option.None)
			{
				var gene = new Gene();
				gene.mstAvatarTraitId = traitId;
				gene.mstAvatarTraitColorId = colorId;
				gene.option = option;
				return gene;
			}

			int mstAvatarTraitId;
			public int MstAvatarTraitId
			{
				get
				{
					return mstAvatarTraitId;
				}
			}

			int mstAvatarTraitColorId;
			public int MstAvatarTraitColorId
			{
				get
				{
					return mstAvatarTraitColorId;
				}
			}

			public Option option;

			Model.MstAvatarTrait _mstTrait;
			/// <summary>
			/// Loads once and then returns the cache. The setter keeps the id and the cache
			/// together, so there is no id check as in Costume. Assigning null clears the cache but
			/// keeps the id, so the next read loads the old id again.
			/// </summary>
			public Model.MstAvatarTrait MstAvatarTrait
			{
				get
				{
					if (_mstTrait == null)
					{
						_mstTrait = Model.MstAvatarTrait.FindByID(this.MstAvatarTraitId);
					}
					return _mstTrait;
				}
				set
				{
					if (value != null)
					{
						this.mstAvatarTraitId = value.Id;
					}
					_mstTrait = value;
				}
			}

			Model.MstAvatarTraitColor _mstTraitColor;
			/// <summary>
			/// Same caching and setter rules as MstAvatarTrait, for the colour row.
			/// </summary>
			public Model.MstAvatarTraitColor MstAvatarTraitColor
			{
				get
				{
					if (_mstTraitColor == null)
					{
						_mstTraitColor = Model.MstAvatarTraitColor.FindByID(this.MstAvatarTraitColorId);
					}
					return _mstTraitColor;
				}
				set
				{
					if (value != null)
					{
						this.mstAvatarTraitColorId = value.Id;
					}
					_mstTraitColor = value;
				}
			}
		}

		public AvatarModel parent;
		/// <summary>
		/// Stays empty until Genes is first read or the constructor copies a clone source. The
		/// emptiness check in Genes depends on that.
		/// </summary>
		List<Gene> genes = new List<Gene>();

		/// <summary>
		/// Builds new Gene objects from the source's ids and options, so edits to a clone's genes
		/// never reach the source. If the source has no genes yet, the clone builds its own lazily
		/// from its trait list.
		/// </summary>
		public Traits(AvatarModel avatarModel, AvatarModel cloneSource = null)
		{
			this.parent = avatarModel;

			if (cloneSource != null && cloneSource.traits != null && cloneSource.traits.genes.Count > 0)
			{
				foreach (Gene gene in cloneSource.traits.genes)
				{
					genes.Add(Gene.Generate(gene.MstAvatarTraitId, gene.MstAvatarTraitColorId, gene.option));
				}
			}
		}

		/// <summary>
		/// Builds nine genes once, in fixed order: face (body), face, left eye, right eye, mouth,
		/// front hair, back hair, eyebrow, beard. The last four share the HairColor slot.
		/// parent.trait must already hold at least 12 entries. Once built, later direct writes to
		/// parent.trait are not read back into the genes.
		/// </summary>
		public List<Gene> Genes
		{
			get
			{
				if (genes.Count > 0)
				{
					return genes;
				}

				this.genes.Add(Gene.Generate(parent.trait[(int)Protocol.Face], parent.trait[(int)Protocol.FaceColor], Option.Body));
				this.genes.Add(Gene.Generate(parent.trait[(int)Protocol.Face], parent.trait[(int)Protocol.FaceColor]));
				this.genes.Add(Gene.Generate(parent.trait[(int)Protocol.Eye], parent.trait[(int)Protocol.LeftEyeColor], Option.LeftEye));
				this.genes.Add(Gene.Generate(parent.trait[(int)Protocol.Eye], parent.trait[(int)Protocol.RightEyeColor], Option.RightEye));
				this.genes.Add(Gene.Generate(parent.trait[(int)Protocol.Mouth], parent.trait[(int)Protocol.MouthColor]));
				this.genes.Add(Gene.Generate(parent.trait[(int)Protocol.FrontHair], parent.trait[(int)Protocol.HairColor]));
				this.genes.Add(Gene.Generate(parent.trait[(int)Protocol.BackHair], parent.trait[(int)Protocol.HairColor]));
				this.genes.Add(Gene.Generate(parent.trait[(int)Protocol.EyeBrow], parent.trait[(int)Protocol.HairColor]));
				this.genes.Add(Gene.Generate(parent.trait[(int)Protocol.Beard], parent.trait[(int)Protocol.HairColor]));

				return this.genes;
			}
		}

		/// <summary>
		/// Ignores option, so Face returns both face genes and Eye returns both eye genes.
		/// </summary>
		public List<Gene> FindAllByTraitCategory(Model.MstAvatarTrait.Categories category)
		{
			return Genes.FindAll(g => g.MstAvatarTrait.Category == category);
		}

		/// <summary>
		/// Filters on the colour row's category and the exact option. Option.None therefore does
		/// not match the body face gene or either eye gene.
		/// </summary>
		public List<Gene> FindAllByTraitColorCategory(Model.MstAvatarTrait.Categories category, Option option = Option.None)
		{
			return Genes.FindAll(g => g.MstAvatarTraitColor.Category == category && g.option == option);
		}

		/// <summary>
		/// Returns the first gene matching both category and option, or null when none matches.
		/// </summary>
		public Gene FindByMstAvatarTraitCategory(Model.MstAvatarTrait.Categories category, Option option = Option.None)
		{
			return Genes.Find(g => g.MstAvatarTrait.Category == category && g.option == option);
		}

		public bool IsTraitExists(Model.MstAvatarTrait trait)
		{
			return Genes.Exists(g => g.MstAvatarTraitId == trait.Id);
		}

		/// <summary>
		/// For a face colour, the body gene is added too, so skin colour stays the same on head and
		/// body. The slot write repeats for each gene with the same value. When no gene matches, no
		/// slot is written. Example: an eye colour with LeftEye updates only the left eye gene and
		/// the LeftEyeColor slot.
		/// </summary>
		public void UpdateColorTrait(Model.MstAvatarTraitColor color, Option option = Option.None)
		{
			List<Gene> oldGenes = FindAllByTraitColorCategory(color.Category, option);
			if (color.IsFaceCategory)
			{
				List<Gene> bodyGenes = FindAllByTraitColorCategory(color.Category, Option.Body);
				oldGenes.AddRange(bodyGenes);
			}
			foreach (Gene gene in oldGenes)
			{
				gene.MstAvatarTraitColor = color;
				UpdateTraitIdsByColor(color, option);
			}
		}

		/// <summary>
		/// Any eye option other than LeftEye writes RightEyeColor. The four hair-coloured
		/// categories share one HairColor slot.
		/// </summary>
		void UpdateTraitIdsByColor(Model.MstAvatarTraitColor color, Option option = Option.None)
		{
			switch (color.Category)
			{
				case Model.MstAvatarTrait.Categories.Face:
					parent.trait[(int)Protocol.FaceColor] = color.Id;
					break;

				case Model.MstAvatarTrait.Categories.Eye:
					if (option == Option.LeftEye)
					{
						parent.trait[(int)Protocol.LeftEyeColor] = color.Id;
					}
					else
					{
						parent.trait[(int)Protocol.RightEyeColor] = color.Id;
					}
					break;

				case Model.MstAvatarTrait.Categories.Mouth:
					parent.trait[(int)Protocol.MouthColor] = color.Id;
					break;

				case Model.MstAvatarTrait.Categories.FrontHair:
				case Model.MstAvatarTrait.Categories.BackHair:
				case Model.MstAvatarTrait.Categories.EyeBrow:
				case Model.MstAvatarTrait.Categories.Beard:
					parent.trait[(int)Protocol.HairColor] = color.Id;
					break;
			}
		}

		/// <summary>
		/// Reports whether newTrait would actually change what beforeAvatar shows. Non-hair
		/// categories always return true. A set hairstyle covers both front and back, so while one
		/// side is a set, a trait for the other side is compared through its pair. Example: the
		/// current back hair is set B, and the new front trait's pair is B, so the result is false
		/// because it is the same set.
		/// </summary>
		public bool IsDifferentPart(AvatarModel beforeAvatar, Model.MstAvatarTrait newTrait)
		{
			switch (newTrait.Category)
			{
				case Model.MstAvatarTrait.Categories.FrontHair:
				case Model.MstAvatarTrait.Categories.BackHair:
					Traits.Gene currentFrontHairGene = beforeAvatar.traits.FindByMstAvatarTraitCategory(Model.MstAvatarTrait.Categories.FrontHair);
					Traits.Gene currentBackHairGene = beforeAvatar.traits.FindByMstAvatarTraitCategory(Model.MstAvatarTrait.Categories.BackHair);

					if (currentBackHairGene.MstAvatarTrait.SetHair)
					{
						if (newTrait.IsBackHairCategory)
						{
							return currentBackHairGene.MstAvatarTraitId != newTrait.Id;
						}
						else
						{
							return currentBackHairGene.MstAvatarTraitId != newTrait.FindByOtherPairHairTrait.Id;
						}
					}
					else if (currentFrontHairGene.MstAvatarTrait.SetHair)
					{
						if (newTrait.IsFrontHairCategory)
						{
							return currentFrontHairGene.MstAvatarTraitId != newTrait.Id;
						}
						else
						{
							return currentFrontHairGene.MstAvatarTraitId != newTrait.FindByOtherPairHairTrait.Id;
						}
					}
					else
					{
						if (newTrait.IsFrontHairCategory)
						{
							return currentFrontHairGene.MstAvatarTraitId != newTrait.Id;
						}
						else
						{
							return currentBackHairGene.MstAvatarTraitId != newTrait.Id;
						}
					}
			}

			return true;
		}

		/// <summary>
		/// For hair, returns the trait shown for that side. When either side is a set, this is the
		/// set trait or its pair. Otherwise it is the side's own gene. Other categories return the
		/// first matching gene, which for Face is the body gene.
		/// </summary>
		public Model.MstAvatarTrait VisualizeTrait(Model.MstAvatarTrait.Categories category)
		{
			switch (category)
			{
				case Model.MstAvatarTrait.Categories.FrontHair:
				case Model.MstAvatarTrait.Categories.BackHair:
					{
						var currentFrontHairGene = FindByMstAvatarTraitCategory(Model.MstAvatarTrait.Categories.FrontHair);
						var currentBackHairGene = FindByMstAvatarTraitCategory(Model.MstAvatarTrait.Categories.BackHair);
						if (currentBackHairGene.MstAvatarTrait.SetHair)
						{
							if (category == Model.MstAvatarTrait.Categories.FrontHair)
							{
								return currentBackHairGene.MstAvatarTrait.FindByOtherPairHairTrait;
							}
							else
							{
								return currentBackHairGene.MstAvatarTrait;
							}
						}
						else if (currentFrontHairGene.MstAvatarTrait.SetHair)
						{
							if (category == Model.MstAvatarTrait.Categories.FrontHair)
							{
								return currentFrontHairGene.MstAvatarTrait;
							}
							else
							{
								return currentFrontHairGene.MstAvatarTrait.FindByOtherPairHairTrait;
							}
						}
						else
						{
							if (category == Model.MstAvatarTrait.Categories.FrontHair)
							{
								return currentFrontHairGene.MstAvatarTrait;
							}
							else
							{
								return currentBackHairGene.MstAvatarTrait;
							}
						}
					}

				default:
					return Genes.Find(g => g.MstAvatarTrait.Category == category).MstAvatarTrait;
			}
		}

		/// <summary>
		/// UpdateTraitIdsByTrait runs before any gene changes, because it reads the current genes
		/// to decide the slot values. Reordering would write slots from the new state. beforeAvatar
		/// is the reference state that IsDifferentPart compares against.
		/// </summary>
		public void UpdateTrait(AvatarModel beforeAvatar, Model.MstAvatarTrait mstTrait, int[] mstAvatarTraitIds)
		{
			switch (mstTrait.Category)
			{
				case Model.MstAvatarTrait.Categories.Eye:
				case Model.MstAvatarTrait.Categories.Face:
					{
						// Covers both face genes or both eye genes. The slot update inside runs
						// once per gene and writes the same id each time.
						foreach (Gene oldGene in FindAllByTraitCategory(mstTrait.Category))
						{
							UpdateTraitIdsByTrait(beforeAvatar, mstTrait, mstAvatarTraitIds);
							oldGene.MstAvatarTrait = mstTrait;
						}
					}
					break;

				case Model.MstAvatarTrait.Categories.FrontHair:
				case Model.MstAvatarTrait.Categories.BackHair:
					{
						UpdateTraitIdsByTrait(beforeAvatar, mstTrait, mstAvatarTraitIds);
						Traits.Gene currentFrontHairGene = FindByMstAvatarTraitCategory(Model.MstAvatarTrait.Categories.FrontHair);
						Traits.Gene currentBackHairGene = FindByMstAvatarTraitCategory(Model.MstAvatarTrait.Categories.BackHair);

						// When the part changes and the current hair is a set, a plain new trait
						// breaks the set. The new side takes mstTrait, and the other side takes
						// the first master trait of its category that is not a set and whose id
						// appears in mstAvatarTraitIds.
						if (IsDifferentPart(beforeAvatar, mstTrait))
						{
							if (currentFrontHairGene.MstAvatarTrait.SetHair || currentBackHairGene.MstAvatarTrait.SetHair)
							{
								if (!mstTrait.SetHair)
								{
									if (mstTrait.IsFrontHairCategory)
									{
										currentFrontHairGene.MstAvatarTrait = mstTrait;
										currentBackHairGene.MstAvatarTrait = Game.Mst.AvatarTraits.Find(trait => (trait.Category == currentBackHairGene.MstAvatarTrait.Category) && (trait.SetHair == mstTrait.SetHair) && Array.Exists(mstAvatarTraitIds, id => id == trait.Id));
									}
									else
									{
										currentFrontHairGene.MstAvatarTrait = Game.Mst.AvatarTraits.Find(trait => (trait.Category == currentFrontHairGene.MstAvatarTrait.Category) && (trait.SetHair == mstTrait.SetHair) && Array.Exists(mstAvatarTraitIds, id => id == trait.Id));
										currentBackHairGene.MstAvatarTrait = mstTrait;
									}
									// This break leaves the whole switch, so the set-hair branch
									// below never runs after a set has been broken up.
									break;
								}
							}

							// A new set fills both sides with the trait and its pair. A plain
							// trait with no set involved replaces only its own side.
							if (mstTrait.SetHair)
							{
								if (mstTrait.IsFrontHairCategory)
								{
									currentFrontHairGene.MstAvatarTrait = mstTrait;
									currentBackHairGene.MstAvatarTrait = mstTrait.FindByOtherPairHairTrait;
								}
								else
								{
									currentFrontHairGene.MstAvatarTrait = mstTrait.FindByOtherPairHairTrait;
									currentBackHairGene.MstAvatarTrait = mstTrait;
								}
							}
							else
							{
								if (mstTrait.IsFrontHairCategory)
								{
									currentFrontHairGene.MstAvatarTrait = mstTrait;
								}
								else
								{
									currentBackHairGene.MstAvatarTrait = mstTrait;
								}
							}
						}
						else
						{
							// When the part is unchanged, the chosen side is restored from
							// beforeAvatar. The other side is restored too when a set is involved,
							// so a partial edit cannot leave half a set.
							if (mstTrait.IsFrontHairCategory)
							{
								currentFrontHairGene.MstAvatarTrait = beforeAvatar.traits.FindByMstAvatarTraitCategory(Model.MstAvatarTrait.Categories.FrontHair).MstAvatarTrait;
								if (currentBackHairGene.MstAvatarTrait.SetHair || mstTrait.SetHair)
								{
									currentBackHairGene.MstAvatarTrait = beforeAvatar.traits.FindByMstAvatarTraitCategory(Model.MstAvatarTrait.Categories.BackHair).MstAvatarTrait;
								}
							}
							else
							{
								if (currentFrontHairGene.MstAvatarTrait.SetHair || mstTrait.SetHair)
								{
									currentFrontHairGene.MstAvatarTrait = beforeAvatar.traits.FindByMstAvatarTraitCategory(Model.MstAvatarTrait.Categories.FrontHair).MstAvatarTrait;
								}
								currentBackHairGene.MstAvatarTrait = beforeAvatar.traits.FindByMstAvatarTraitCategory(Model.MstAvatarTrait.Categories.BackHair).MstAvatarTrait;
							}
						}
					}
					break;

				default:
					{
						var gene = FindByMstAvatarTraitCategory(mstTrait.Category);
						UpdateTraitIdsByTrait(beforeAvatar, mstTrait, mstAvatarTraitIds);
						gene.MstAvatarTrait = mstTrait;
					}
					break;
			}
		}

		/// <summary>
		/// Writes the Protocol slots to match what UpdateTrait does to the genes. For hair it
		/// applies the same rules: break a set using mstAvatarTraitIds, fill both sides from a new
		/// set, or restore from beforeAvatar when nothing visible changes.
		/// </summary>
		void UpdateTraitIdsByTrait(AvatarModel beforeAvatar, Model.MstAvatarTrait newTrait, int[] mstAvatarTraitIds)
		{
			switch (newTrait.Category)
			{
				case Model.MstAvatarTrait.Categories.Face:
					parent.trait[(int)Protocol.Face] = newTrait.Id;
					break;

				case Model.MstAvatarTrait.Categories.Eye:
					parent.trait[(int)Protocol.Eye] = newTrait.Id;
					break;

				case Model.MstAvatarTrait.Categories.Mouth:
					parent.trait[(int)Protocol.Mouth] = newTrait.Id;
					break;

				case Model.MstAvatarTrait.Categories.FrontHair:
					if (IsDifferentPart(beforeAvatar, newTrait))
					{
						Traits.Gene currentFrontHairGene = FindByMstAvatarTraitCategory(Model.MstAvatarTrait.Categories.FrontHair);
						Traits.Gene currentBackHairGene = FindByMstAvatarTraitCategory(Model.MstAvatarTrait.Categories.BackHair);

						if (currentFrontHairGene.MstAvatarTrait.SetHair || currentBackHairGene.MstAvatarTrait.SetHair)
						{
							if (!newTrait.SetHair)
							{
								Model.MstAvatarTrait backTrait = Game.Mst.AvatarTraits.Find(trait => (trait.Category == Model.MstAvatarTrait.Categories.BackHair) && (trait.SetHair == newTrait.SetHair) && Array.Exists(mstAvatarTraitIds, id => id == trait.Id));
								parent.trait[(int)Protocol.BackHair] = backTrait.Id;
							}
						}

						if (newTrait.SetHair)
						{
							parent.trait[(int)Protocol.BackHair] = newTrait.FindByOtherPairHairTrait.Id;
						}
						parent.trait[(int)Protocol.FrontHair] = newTrait.Id;
					}
					else
					{

						// In the unchanged case, the front slot returns to its old value. The back
						// slot is also restored when the old front or the current back is a set.
						parent.trait[(int)Protocol.FrontHair] = beforeAvatar.trait[(int)Protocol.FrontHair];

						Traits.Gene currentFrontHairGene = beforeAvatar.traits.FindByMstAvatarTraitCategory(Model.MstAvatarTrait.Categories.FrontHair);
						Traits.Gene currentBackHairGene = FindByMstAvatarTraitCategory(Model.MstAvatarTrait.Categories.BackHair);

						if (currentFrontHairGene.MstAvatarTrait.SetHair || currentBackHairGene.MstAvatarTrait.SetHair)
						{
							parent.trait[(int)Protocol.BackHair] = beforeAvatar.trait[(int)Protocol.BackHair];
						}
					}
					break;

				case Model.MstAvatarTrait.Categories.BackHair:
					if (IsDifferentPart(beforeAvatar, newTrait))
					{
						Traits.Gene currentFrontHairGene = FindByMstAvatarTraitCategory(Model.MstAvatarTrait.Categories.FrontHair);
						Traits.Gene currentBackHairGene = FindByMstAvatarTraitCategory(Model.MstAvatarTrait.Categories.BackHair);

						if (currentFrontHairGene.MstAvatarTrait.SetHair || currentBackHairGene.MstAvatarTrait.SetHair)
						{
							if (!newTrait.SetHair)
							{
								Model.MstAvatarTrait backTrait = Game.Mst.AvatarTraits.Find(trait => (trait.Category == Model.MstAvatarTrait.Categories.FrontHair) && (trait.SetHair == newTrait.SetHair) && Array.Exists(mstAvatarTraitIds, id => id == trait.Id));
								parent.trait[(int)Protocol.FrontHair] = backTrait.Id;
							}
						}

						if (newTrait.SetHair)
						{
							parent.trait[(int)Protocol.FrontHair] = newTrait.FindByOtherPairHairTrait.Id;
						}
						parent.trait[(int)Protocol.BackHair] = newTrait.Id;
					}
					else
					{
						parent.trait[(int)Protocol.BackHair] = beforeAvatar.trait[(int)Protocol.BackHair];

						Traits.Gene currentFrontHairGene = FindByMstAvatarTraitCategory(Model.MstAvatarTrait.Categories.FrontHair);
						Traits.Gene currentBackHairGene = beforeAvatar.traits.FindByMstAvatarTraitCategory(Model.MstAvatarTrait.Categories.BackHair);

						if (currentFrontHairGene.MstAvatarTrait.SetHair || currentBackHairGene.MstAvatarTrait.SetHair)
						{
							parent.trait[(int)Protocol.FrontHair] = beforeAvatar.trait[(int)Protocol.FrontHair];
						}
					}
					break;

				case Model.MstAvatarTrait.Categories.EyeBrow:
					parent.trait[(int)Protocol.EyeBrow] = newTrait.Id;
					break;

				case Model.MstAvatarTrait.Categories.Beard:
					parent.trait[(int)Protocol.Beard] = newTrait.Id;
					break;
			}
		}

		/// <summary>
		/// Counts charged changes and multiplies them by CrystalCalculator.ManipulateTrait. The
		/// loop counts eight slots, leaving out the hair and eye-colour slots. Matching new eye
		/// colours count once if either changed, and different ones count per eye. Hair involving
		/// any set costs 2 when both sides are different parts, otherwise 0. Plain hair costs 1 per
		/// changed side. Example: face colour changed, both eyes recoloured to one colour, and
		/// plain front hair swapped gives 1 + 1 + 1, so 3 × ManipulateTrait.
		/// </summary>
		public int DNAChangeSumCrystal(AvatarModel beforeAvatar)
		{
			int sum = 0;

			System.Collections.Generic.List<int> beforeTraits = beforeAvatar.trait;

			foreach (Protocol v in Enum.GetValues(typeof(Protocol)))
			{
				if (v == Protocol.FrontHair || v == Protocol.BackHair)
				{
					continue;
				}

				if (v == Protocol.LeftEyeColor || v == Protocol.RightEyeColor)
				{
					continue;
				}

				if (beforeTraits[(int)v] == parent.trait[(int)v])
				{
					continue;
				}

				sum += 1;
			}

			if (parent.trait[(int)Protocol.LeftEyeColor] == parent.trait[(int)Protocol.RightEyeColor])
			{
				if (beforeTraits[(int)Protocol.LeftEyeColor] != parent.trait[(int)Protocol.LeftEyeColor] || beforeTraits[(int)Protocol.RightEyeColor] != parent.trait[(int)Protocol.RightEyeColor])
				{
					sum += 1;
				}
			}
			else
			{
				if (beforeTraits[(int)Protocol.LeftEyeColor] != parent.trait[(int)Protocol.LeftEyeColor])
				{
					sum += 1;
				}

				if (beforeTraits[(int)Protocol.RightEyeColor] != parent.trait[(int)Protocol.RightEyeColor])
				{
					sum += 1;
				}
			}

			Model.MstAvatarTrait newFrontHair = Model.MstAvatarTrait.FindByID(parent.trait[(int)Protocol.FrontHair]);
			Model.MstAvatarTrait newBackHair = Model.MstAvatarTrait.FindByID(parent.trait[(int)Protocol.BackHair]);
			Model.MstAvatarTrait beforeFrontHair = Model.MstAvatarTrait.FindByID(beforeTraits[(int)Protocol.FrontHair]);
			Model.MstAvatarTrait beforeBackHair = Model.MstAvatarTrait.FindByID(beforeTraits[(int)Protocol.BackHair]);

			// Set hair involved on either side, before or after, triggers the paired rule, so
			// swapping one set for another is charged as a single two-point change.
			if (newFrontHair.SetHair || newBackHair.SetHair || beforeFrontHair.SetHair || beforeBackHair.SetHair)
			{
				if (IsDifferentPart(beforeAvatar, newFrontHair) && IsDifferentPart(beforeAvatar, newBackHair))
				{
					sum += 2;
				}
			}
			else
			{
				if (newFrontHair.Id != beforeFrontHair.Id)
				{
					sum += 1;
				}
				if (newBackHair.Id != beforeBackHair.Id)
				{
					sum += 1;
				}
			}
			return sum * CrystalCalculator.ManipulateTrait;
		}

		/// <summary>
		/// Returns true at the first differing slot. Hair slots whose new trait IsDifferentPart
		/// judges visually the same are skipped. Other trait slots always count, because
		/// IsDifferentPart returns true for them. Colour slots are compared directly.
		/// </summary>
		public bool IsDiffDNA(AvatarModel beforeAvatarModel)
		{
			foreach (Protocol v in Enum.GetValues(typeof(Protocol)))
			{
				// Colour slots hold colour ids, so only trait slots are looked up as traits.
				Model.MstAvatarTrait newTrait = v < Protocol.FaceColor ? Model.MstAvatarTrait.FindByID(parent.trait[(int)v]) : null;

				if (v < Protocol.FaceColor && !IsDifferentPart(beforeAvatarModel, newTrait))
				{
					continue;
				}

				if (beforeAvatarModel.trait[(int)v] != parent.trait[(int)v])
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// A null before-model counts as changed. A gene counts as changed only if a gene with the
		/// same option in the old model has a different trait or colour id. A category with no
		/// genes returns false.
		/// </summary>
		public bool IsChangedPart(AvatarModel beforeAvatarModel, Model.MstAvatarTrait.Categories category)
		{
			if (beforeAvatarModel == null) return true;

			List<Gene> genes = FindAllByTraitCategory(category);
			List<Gene> oldGenes = beforeAvatarModel.traits.FindAllByTraitCategory(category);

			return genes.Exists(gene => oldGenes.Exists(oldGene =>
				gene.option == oldGene.option &&
				(gene.MstAvatarTraitId != oldGene.MstAvatarTraitId || gene.MstAvatarTraitColorId != oldGene.MstAvatarTraitColorId)));
		}
	}

	/// <summary>
	/// Null until the avatar exists on the server. IsNew and the relation checks depend on it.
	/// </summary>
	public int? id;
	public int userId;
	public string name;
	public int? spouseId;
	public int? fatherId;
	public int? motherId;
	public Gender gender;
	public int? familyId;
	public Origin origin;
	public bool retired;
	public GameTime birthday;
	public GameTime? busyUntil;
	public GameTime? pregnantAt;
	public State state;

	public Ability ability;
	public Costume costume;
	public Skill skill;
	public Traits traits;
	/// <summary>
	/// IsClarified also treats retired avatars as clarified, whatever this flag holds.
	/// </summary>
	public bool clarified;
	public bool isHead;
	public bool marriageActivity;
	/// <summary>
	/// Slot list indexed by Traits.Protocol. It is empty after construction and must hold
	/// ProtocolCount entries before traits.Genes is read.
	/// </summary>
	public List<int> trait;
	public Work work;

	public const int ThresholdRetire = 3;
	public const int ThresholdStay = 6;

	public const int childAgeMin = 3;
	public const int adultAgeMin = 15;
	const int retireAgeMin = 20; // 定年(start age)
	const int retireAgeMax = 50; // 定年(final age)
	/// <summary>
	/// Also the divisor in Ability's rates and MaxWorkload. Changing it changes work speed,
	/// concentration recovery and workload as well as age limits.
	/// </summary>
	const int workableAgeMin = 10; // これ以下のヴィタリティは無視
	const int gainFamiliesAgeMin = 18; // family
	const int gainFamiliesAgeMax = 45;
	const int pregnantAgeMin = 18; // 妊娠
	const int pregnantAgeMax = 45;
	const int schoolAgeMax = 45; // school
	const int constructAgeMax = 45; // construct

	public UniversityDegreeModel universityDegree;

	public Data.UserProfile user;
	/// <summary>
	/// When set, Age returns this value instead of computing from the birthday.
	/// </summary>
	public int? fixedAge;

	public Resource resource;
	/// <summary>
	/// Built once from `user` by UserProfile and not rebuilt if `user` is replaced later.
	/// </summary>
	UserProfileModel userProfile;
	/// <summary>
	/// Set only by Assign and Unassign. They drive IsAvailable, IsEnjoying and whether Unassign
	/// clears the work count.
	/// </summary>
	bool isAssign;
	bool isEnjoy;

	/// <summary>
	/// Traits and Resource receive this instance as parent. The trait list starts empty, so trait
	/// ids must be filled before any appearance method runs.
	/// </summary>
	public AvatarModel()
	{
		this.trait = new List<int>();
		this.costume = new Costume();
		this.ability = new Ability();
		this.skill = new Skill();

		this.work = new Work();
		this.traits = new Traits(this);
		this.resource = new Resource(this);
	}

	/// <summary>
	/// Returns null while `user` is null. Otherwise it wraps `user` once and reuses that wrapper.
	/// </summary>
	public UserProfileModel UserProfile
	{
		get
		{
			if (this.user == null)
			{
				return null;
			}
			if (this.userProfile == null)
			{
				this.userProfile = new UserProfileModel(this.user);
			}
			return this.userProfile;
		}
	}

	/// <summary>
	/// Elapsed game seconds divided by the configured year length, truncated. With a 3600-second
	/// year, 9000 seconds gives 2.5, so age 2.
	/// </summary>
	public virtual int Age
	{
		get
		{
			if (fixedAge != null) return (int)this.fixedAge;

			var timeSpan = GameTime.Now - this.birthday;
			return (int)(timeSpan.TotalSeconds / Game.Config.GameYear);
		}
	}
	public bool IsNew { get { return null == this.id; } }
	/// <summary>
	/// A retired avatar is never reported as head, though the stored flag keeps its value.
	/// </summary>
	public bool IsHead
	{
		get
		{
			return this.isHead && !this.retired;
		}
		set
		{
			this.isHead = value;
		}
	}

	public bool CanClarify { get { return !IsClarified; } }

	public bool IsClarified { get { return clarified || retired; } }

	public bool IsAdopted { get { return Origin.Adopted == this.origin; } }

	/// <summary>
	/// These role checks are true only for a DummyAvatarModel whose type matches.
	/// </summary>
	public bool IsButler { get { return this is DummyAvatarModel && ((DummyAvatarModel)this).type == DummyType.Butler; } }

	public bool IsMaid { get { return this is DummyAvatarModel && ((DummyAvatarModel)this).type == DummyType.Maid; } }

    public bool IsPhysicalTeacher { get { return this is DummyAvatarModel && ((DummyAvatarModel)this).type == DummyType.PhysicalTeacher; } }
	public bool IsBrainTeacher { get { return this is DummyAvatarModel && ((DummyAvatarModel)this).type == DummyType.BrainTeacher; } }
	public bool IsCharmTeacher { get { return this is DummyAvatarModel && ((DummyAvatarModel)this).type == DummyType.CharmTeacher; } }
	public bool IsAlmightyTeacher { get { return this is DummyAvatarModel && ((DummyAvatarModel)this).type == DummyType.AlmightyTeacher; } }

	public bool IsMale { get { return Gender.Male == this.gender; } }
	public bool IsFemale { get { return Gender.Female == this.gender; } }
	/// <summary>
	/// True only once the birthday is strictly before the current game time.
	/// </summary>
	public bool IsBorn { get { return this.birthday < GameTime.Now; } }
	public bool IsBaby { get { return this.Age < AvatarModel.childAgeMin; } }
	public bool IsChild { get { return this.Age.IsBetween(AvatarModel.childAgeMin, AvatarModel.adultAgeMin - 1); } }
	public bool IsAdult { get { return AvatarModel.adultAgeMin <= this.Age; } }

	public bool MarriageActivity
	{
		get { return this.marriageActivity; }
	}
	/// <summary>
	/// An unmarried avatar whose age is within the family age range from 18 to 45.
	/// </summary>
	public bool CanMarry { get { return !IsMarried && this.Age.IsBetween(AvatarModel.gainFamiliesAgeMin, AvatarModel.gainFamiliesAgeMax); } }

	public bool IsMarried { get { return null != this.spouseId; } }

	public bool IsTooYoungToHaveFamily { get { return this.Age < AvatarModel.gainFamiliesAgeMin; } }

	public bool IsTooOldToHaveFamily { get { return AvatarModel.gainFamiliesAgeMax < this.Age; } }

	/// <summary>
	/// Voluntary retirement covers retireAgeMin up to one year below retireAgeMax, and not while
	/// voyaging. From retireAgeMax on, CanForceRetire applies instead.
	/// </summary>
	public bool CanRetire
	{
		get
		{
			return
			    Age.IsBetween(AvatarModel.retireAgeMin, AvatarModel.retireAgeMax - 1) &&
			    !IsVoyaging;
		}
	}

	public bool CanForceRetire { get { return this.Age >= AvatarModel.retireAgeMax; } }

	public bool CanGotoSchool { get { return this.Age.IsBetween(AvatarModel.workableAgeMin, AvatarModel.schoolAgeMax); } }

	public bool CanConstruct { get { return this.Age.IsBetween(AvatarModel.workableAgeMin, AvatarModel.constructAgeMax); } }

	public bool CanBeginWork { get { return AvatarModel.workableAgeMin <= this.Age; } }

	/// <summary>
	/// Spans the workable minimum to one year below retireAgeMax, the same upper bound as
	/// CanRetire.
	/// </summary>
	public bool Workable { get { return Age.IsBetween(AvatarModel.workableAgeMin, AvatarModel.retireAgeMax - 1); } }

	public bool CanEntryUniversity
	{
		get
		{
			// Needs no degree record at all. An enrolled or graduated avatar cannot enter again,
			// and the age range comes from game config.
			return !this.HasUniversityDegree && this.Age.IsBetween(Game.Config.University.ageMin,
				Game.Config.University.ageMax);
		}
	}

	public bool IsEnrolledInUniversity
	{
		get
		{
			return this.HasUniversityDegree && this.universityDegree.state == UniversityDegreeModel.State.Undergraduate;
		}
	}

	public bool IsUniversityForceGraduated
	{
		get
		{
			return this.HasUniversityDegree && this.universityDegree.state == UniversityDegreeModel.State.Graduated;
		}
	}

	public bool HasUniversityDegree { get { return this.universityDegree != null; } }


	/// <summary>
	/// Requires ids on both avatars, at least one parent id, and a Local origin. Adopted and
	/// foreign avatars never count as children here.
	/// </summary>
	public bool IsChildOf(AvatarModel avatar)
	{
		if (!this.id.HasValue)
		{
			return false;
		}
		if (!avatar.id.HasValue)
		{
			return false;
		}
		if (!this.fatherId.HasValue && !this.motherId.HasValue)
		{
			return false;
		}
		if (Origin.Local != this.origin)
		{
			return false;
		}

		return avatar.id == this.fatherId || avatar.id == this.motherId;
	}


	/// <summary>
	/// Checks only the other avatar's spouseId against this id. This avatar's own spouseId is not
	/// read.
	/// </summary>
	public bool IsSpouseOf(AvatarModel avatar)
	{
		if (!this.id.HasValue)
		{
			return false;
		}
		if (!avatar.spouseId.HasValue)
		{
			return false;
		}
		return avatar.spouseId == this.id;
	}

	/// <summary>
	/// A shared father or a shared mother is enough. A null parent id never matches, because of the
	/// HasValue checks.
	/// </summary>
	public bool IsSiblingOf(AvatarModel avatar)
	{
		if (!this.id.HasValue)
		{
			return false;
		}

		if (this.fatherId.HasValue && this.fatherId == avatar.fatherId)
		{
			return true;
		}

		if (this.motherId.HasValue && this.motherId == avatar.motherId)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Copies identity, family links, abilities, costume ids, skill points, the trait list and
	/// clarified. The Traits constructor rebuilds genes so they are independent of the source.
	/// Fields not assigned here, such as userId, origin, state, isHead, marriageActivity, work,
	/// universityDegree, user and fixedAge, keep constructor defaults. Resource is a new one bound
	/// to the clone.
	/// </summary>
	public AvatarModel Clone()
	{
		var clone = new AvatarModel();

		clone.id = this.id;

		clone.name = this.name;
		clone.spouseId = this.spouseId;
		clone.fatherId = this.fatherId;
		clone.motherId = this.motherId;
		clone.gender = this.gender;
		clone.familyId = this.familyId;
		clone.retired = this.retired;
		clone.birthday = this.birthday;
		clone.busyUntil = this.busyUntil;
		clone.pregnantAt = this.pregnantAt;

		clone.ability = new Ability();
		clone.ability.charm = this.ability.charm;
		clone.ability.favorite = this.ability.favorite;
		clone.ability.intelligence = this.ability.intelligence;
		clone.ability.personality = this.ability.personality;
		clone.ability.vitality = this.ability.vitality;

		clone.costume = new Costume();
		clone.costume.mstCostumeColorId = this.costume.mstCostumeColorId;
		clone.costume.mstCostumeId = this.costume.mstCostumeId;

		clone.skill = new Skill();
		clone.skill.cookingPoint = this.skill.cookingPoint;
		clone.skill.farmingPoint = this.skill.farmingPoint;
		clone.skill.fishingPoint = this.skill.fishingPoint;
		clone.skill.huntingPoint = this.skill.huntingPoint;
		clone.skill.miningPoint = this.skill.miningPoint;
		clone.skill.smithingPoint = this.skill.smithingPoint;
		clone.skill.tailoringPoint = this.skill.tailoringPoint;
		clone.skill.talkingPoint = this.skill.talkingPoint;
		clone.skill.voyagingPoint = this.skill.voyagingPoint;

		clone.trait = new List<int>(this.trait);

		clone.traits = new Traits(clone, this);
		clone.clarified = this.clarified;
		return clone;
	}

	/// <summary>
	/// Setting Mst stores the default costume's id. The colour id is written directly, and the
	/// Color getter loads its row on first read.
	/// </summary>
	public AvatarModel CloneWithDefaultCostume()
	{
		var clone = this.Clone();
		clone.costume = new Costume();
		clone.costume.Mst = Model.MstCostume.FindDefaultCostume(clone.gender);
		clone.costume.mstCostumeColorId = 1;

		return clone;
	}

	/// <summary>
	/// Reads the local storage record for this avatar, creating one if missing. ShowedBorn goes
	/// through it on every access.
	/// </summary>
	public AvatarRecord GetRecord()
	{
		return AvatarStorage.FindOrCreate(this);
	}

	public void UpdateSkillRecord()
	{
		AvatarStorage.Update(this);
	}

	public void DestroyRecord()
	{
		AvatarStorage.Delete(this);
		Debug.Log("Destroy Record:" + this.name);
	}

	public bool ShowedBorn
	{
		get
		{
			var record = GetRecord();
			return record.born;
		}
		set
		{
			// Each assignment saves the record at once.
			var record = GetRecord();
			record.born = value;
			record.Save();
		}
	}

	/// <summary>
	/// clarified is set only when the server call succeeds. A failed promise leaves the avatar
	/// unclarified.
	/// </summary>
	public Promise<UniRx.Unit> Clarify(int targetAvatarUserId)
	{
		return AvatarApi.Clarify(this, targetAvatarUserId)
			.Done(_ =>
			{
				this.clarified = true;
			});
	}

	public Promise<int> CheckCrystalsRequiredForImpregnate()
	{
		return AvatarChildrenApi.CheckRequiredCrystals(this);
	}

	public Promise<AvatarModel> Impregnate(int price)
	{
		return AvatarChildrenApi.Impregnate(this, price);
	}


	public Promise<int> Retire()
	{
		return AvatarApi.Retire(this);
	}

	public Promise<int> Inherit()
	{
		return AvatarApi.Inherit(this);
	}

	public Promise<UniRx.Unit> SaveManipulatedTrait()
	{
		return AvatarApi.SaveManipulatedTrait(this);
	}

	/// <summary>
	/// Stores the name the server returns, not newName as passed.
	/// </summary>
	public Promise<string> UpdateName(string newName)
	{
		return AvatarApi.UpdateName(this, newName).Done(name =>
		{
			this.name = name;
		});
	}

	public Promise<bool> ToggleMarriageActivity()
	{
		return AvatarApi.ToggleMarriageActivity(this).Done(result =>
		{
			this.marriageActivity = result;
		});
	}

	/// <summary>
	/// The server returns the amount added. It goes to the first stat or skill the item matches. If
	/// the item matches none, only a warning is logged, but the skill record is still updated and
	/// one item is still used up.
	/// </summary>
	public Promise<int> PowerUp(ItemModel item)
	{
		return AvatarApi.PowerUp(this, item.Mst).Done(value =>
		{
			var mst = item.Mst;
			if (mst.IsVitality())
			{
				this.ability.vitality += value;
			}
			else if (mst.IsIntelligence())
			{
				this.ability.intelligence += value;
			}
			else if (mst.IsCharm())
			{
				this.ability.charm += value;
			}
			else if (mst.IsPersonality())
			{
				this.ability.personality += value;
			}
			else if (mst.IsFarming())
			{
				this.skill.farmingPoint += value;
			}
			else if (mst.IsFishing())
			{
				this.skill.fishingPoint += value;
			}
			else if (mst.IsHunting())
			{
				this.skill.huntingPoint += value;
			}
			else if (mst.IsMining())
			{
				this.skill.miningPoint += value;
			}
			else if (mst.IsSmithing())
			{
				this.skill.smithingPoint += value;
			}
			else if (mst.IsCooking())
			{
				this.skill.cookingPoint += value;
			}
			else if (mst.IsTailoring())
			{
				this.skill.tailoringPoint += value;
			}
			else if (mst.IsTalking())
			{
				this.skill.talkingPoint += value;
			}
			else if (mst.IsVoyaging())
			{
				this.skill.voyagingPoint += value;
			}
			else
			{
				Debug.LogWarning("not power up item.");
			}

			this.UpdateSkillRecord();
			item.DecreaseAmount(1);
		});
	}

	public Promise<string> MarriageUrl()
	{
		return AvatarApi.MarriageUrl(this);
	}

	/// <summary>
	/// Copies ids into the existing Costume, so its Mst and Color getters reload through their id
	/// check. The passed Resource builds paths from its own parent.
	/// </summary>
	public void ChangeCostume(Costume costume, Resource resource)
	{
		this.costume.mstCostumeId = costume.mstCostumeId;
		this.costume.mstCostumeColorId = costume.mstCostumeColorId;
		this.resource = resource;
	}

	//仕事しているかどうかの表示
	public bool IsWorking()
	{
		// Unassign resets count unless the avatar was in the Deco (enjoy) state.
		return this.work.count > 0;
	}

	/// <summary>
	/// Voyaging makes an avatar busy even if isAssign were false.
	/// </summary>
	public bool IsAvailable { get { return !this.isAssign && !IsVoyaging; } }
	public bool IsBusy { get { return !IsAvailable; } }

	public bool IsVoyaging { get { return this.state == State.Voyaging; } }

	public bool IsEnjoying { get { return isEnjoy; } }

	/// <summary>
	/// Stuck when personality × mannerism − skill for the facility reaches 100. Example:
	/// personality 80, facility in the first and third history slots, gives 1.4, so 112. Minus
	/// skill 10 gives 102, so the avatar is stuck.
	/// </summary>
	public bool IsStuckInARutAt(Model.MstFacility mstFacility)
	{
		if (mstFacility == null) return false;


		float manneristPoint = this.GetMannerismPointByFacility(mstFacility);
		float skillPoint = this.skill.SkillFor(mstFacility);
		float result = this.ability.personality * manneristPoint - skillPoint;
		return 100 <= result;
	}

	/// <summary>
	/// TradeVoyage marks the avatar assigned and voyaging. Deco leaves it unassigned but enjoying.
	/// Work and other values mark it assigned. needWorkload also uses up one workload.
	/// </summary>
	public void Assign(AssignType type = AssignType.Work, bool needWorkload = false)
	{
		if (type == AssignType.TradeVoyage)
		{
			isAssign = true;
			state = State.Voyaging;
			isEnjoy = false;
		}
		else if (type == AssignType.Deco)
		{
			isAssign = false;
			state = State.Unassigned;
			isEnjoy = true;
		}
		else
		{
			isAssign = true;
			state = State.Unassigned;
			isEnjoy = false;
		}

		if (needWorkload)
		{
			this.ConsumeWorkload();
		}
	}

	/// <summary>
	/// Work count is kept after a Deco (enjoy) state and cleared after any other assignment.
	/// </summary>
	public void Unassign()
	{
		this.isAssign = false;
		if (!this.isEnjoy)
			this.work.count = 0;
		state = State.Unassigned;
		isEnjoy = false;
	}

	public void ConsumeWorkload()
	{
		this.work.count++;
	}

	/// <summary>
	/// Butlers always have 0. Otherwise the remaining count is clamped so it never goes below 0.
	/// </summary>
	public int AvailableWorkload()
	{
		if (IsButler)
		{
			return 0;
		}

		return Mathf.Max(MaxWorkload() - this.work.count, 0);
	}

	/// <summary>
	/// Vitality 0 or below gives 0, 1–9 gives 1, and otherwise vitality / 10 truncated, so 35 gives
	/// 3.
	/// </summary>
	public int MaxWorkload()
	{
		if (ability.vitality <= 0)
		{
			return 0;
		}
		if (ability.vitality < workableAgeMin)
		{
			return 1;
		}
		return ability.vitality / workableAgeMin;
	}

	/// <summary>
	/// Shifts the history down one place and drops the oldest. A null facility id is stored as is.
	/// A missing Work is created with only the newest entry.
	/// </summary>
	public void RegisterWorkHistory(int? facilityId)
	{
		if (this.work != null)
		{
			this.work.thirdMstFacilityId = this.work.secondMstFacilityId;
			this.work.secondMstFacilityId = this.work.firstMstFacilityId;
			this.work.firstMstFacilityId = facilityId;
		}
		else
		{
			this.work = new Work();
			this.work.firstMstFacilityId = facilityId;
		}
	}

	/// <summary>
	/// Recent work at the same facility adds 1 for the latest, 0.6 for the second and 0.4 for the
	/// third, up to 2.0 for all three. Null history entries never match an id.
	/// </summary>
	float GetMannerismPointByFacility(Model.MstFacility mstFacility)
	{
		if (this.work == null)
		{
			return 0;
		}

		int mstFacilityId = mstFacility.Id;
		float point = 0;

		if (mstFacilityId == this.work.firstMstFacilityId)
		{
			point += 1;
		}
		if (mstFacilityId == this.work.secondMstFacilityId)
		{
			point += 0.6f;
		}
		if (mstFacilityId == this.work.thirdMstFacilityId)
		{
			point += 0.4f;
		}

		return point;
	}
}

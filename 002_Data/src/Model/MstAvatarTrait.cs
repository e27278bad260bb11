/*
 * Wraps a raw avatar appearance trait record and derives asset names from it: the gender-specific
 * image path, a three-digit padded form of that path, a folder name per category, and full
 * thumbnail paths built from these. Static finders and the pairing property search the global
 * trait list in Game.Mst. Front and back hair are filtered by the SetHair flag and matched to each
 * other through identical male and female image paths. IsAvailable gates a trait on its optional
 * VisibleAt time.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Model
{
	public class MstAvatarTrait : IIdentifiedModel
	{
		public enum Categories
		{
			Face,
			Eye,
			Mouth,
			FrontHair,
			BackHair,
			EyeBrow,
			Beard,
		}

		private Data.MstAvatarTrait data;

		private const string thumbnailBasePath = "Thumbnail/Traits";

		public MstAvatarTrait(Data.MstAvatarTrait data)
		{
			this.data = data;
		}

		public int Id { get { return this.data.id; } }
		public MstAvatarTrait.Categories Category { get { return this.data.category; } }
		public string Name { get { return this.data.name; } }
		public bool SetHair { get { return this.data.setHair; } }
		public GameTime? VisibleAt { get { return this.data.visibleAt; } }


		//
		// Assets
		//
		public bool IsFaceCategory { get { return this.Category == MstAvatarTrait.Categories.Face; } }
		public bool IsEyeCategory { get { return this.Category == MstAvatarTrait.Categories.Eye; } }
		public bool IsMouthCategory { get { return this.Category == MstAvatarTrait.Categories.Mouth; } }
		public bool IsFrontHairCategory { get { return this.Category == MstAvatarTrait.Categories.FrontHair; } }
		public bool IsBackHairCategory { get { return this.Category == MstAvatarTrait.Categories.BackHair; } }
		public bool IsEyeBrowCategory { get { return this.Category == MstAvatarTrait.Categories.EyeBrow; } }
		public bool IsBeardCategory { get { return this.Category == MstAvatarTrait.Categories.Beard; } }

		public string ResourcePath(bool isMale)
		{
			if (isMale) return this.data.maleImagePath;
			
			return this.data.femaleImagePath; 
		}

		/// <summary>
		/// e.g. "1" => "001" 
		/// </summary>
		public string FileNameFormatResourcePath(bool isMale)
		{
			// The stored path must parse as an integer or int.Parse throws; "7" becomes "007", and
			// values above 999 keep all their digits.
			return System.String.Format("{0:000}", int.Parse(this.ResourcePath(isMale)));
		}

		
		/// <summary>
		/// e.g. Thumbnail/Traits/beard/m_0_beard_011_00_thumb
		/// </summary>
		public string ThumbnailMaleResourcePath
		{
			get {
				var post = string.Empty;
				// Front and back hair share the "hair" folder from CategoryName, so the _F or _B
				// suffix is what keeps their thumbnail names apart.
				if (IsFrontHairCategory) post = "_F";
				else if (IsBackHairCategory) post = "_B";
				var fileName = string.Format("m_0_{0}_{1}_00{2}_thumb", CategoryName(), FileNameFormatResourcePath(true),post);
				return thumbnailBasePath + "/" + CategoryName() + "/" + fileName;
			}
		}
		
		
		/// <summary>
		/// e.g. Thumbnail/Traits/beard/f_0_beard_011_00_thumb
		/// </summary>
		public string ThumbnailFeMaleResourcePath
		{
			get {
				var post = string.Empty;
				if (IsFrontHairCategory) post = "_F";
				else if (IsBackHairCategory) post = "_B";
				var fileName = string.Format("f_0_{0}_{1}_00{2}_thumb", CategoryName(), FileNameFormatResourcePath(false), post);
				return thumbnailBasePath + "/" + CategoryName() + "/" + fileName;
			}
		}
		
		
		public string CategoryName(AvatarModel.Traits.Option option = AvatarModel.Traits.Option.None)
		{
			
			switch (this.Category)
			{
			case MstAvatarTrait.Categories.BackHair: return "hair";
			case MstAvatarTrait.Categories.Beard: return "beard";
			case MstAvatarTrait.Categories.Eye: return "eye";
			case MstAvatarTrait.Categories.EyeBrow: return "eyebrow";
			// Face alone depends on the option: Body selects "base" and any other option selects
			// "head". Categories outside the switch give an empty string.
			case MstAvatarTrait.Categories.Face: return option == AvatarModel.Traits.Option.Body ? "base" :  "head";
			case MstAvatarTrait.Categories.FrontHair: return "hair";
			case MstAvatarTrait.Categories.Mouth: return "mouth";
			default: return string.Empty;
			}
		}


		/// <summary>
		/// アバターの見た目の過去現在未来上使用が可能か否か
		/// </summary>
		public bool IsAvailable
		{
			get
			{
				// True when VisibleAt is unset, or when it is set and not later than GameTime.Now;
				// a future time hides the trait.
				return this.VisibleAt.HasValue && (this.VisibleAt.Value <= GameTime.Now) || this.VisibleAt == null;
			}
		}
		
		public static MstAvatarTrait FindByID(int id)
		{
			return Game.Mst.AvatarTraits.FindById(id);
		}

		/// <summary>
		/// Matches whichever category is passed in; the first trait in list order with that male
		/// path wins.
		/// </summary>
		public static MstAvatarTrait HairFindByMaleImagePath(MstAvatarTrait.Categories tagetCategory, string imagePath)
		{
			return Game.Mst.AvatarTraits.Find(trait => trait.data.maleImagePath == imagePath && trait.Category == tagetCategory);
		}
		
		public static MstAvatarTrait HairFindByFemaleImagePath(MstAvatarTrait.Categories tagetCategory, string imagePath)
		{
			return Game.Mst.AvatarTraits.Find(trait => trait.data.femaleImagePath == imagePath && trait.Category == tagetCategory);
		}

		public static List<MstAvatarTrait> FindAllByCategory(MstAvatarTrait.Categories tagetCategory, bool setHair = false)
		{
			// Only the hair categories filter on SetHair; for every other category the setHair
			// argument is ignored.
			if (tagetCategory == MstAvatarTrait.Categories.FrontHair || tagetCategory == MstAvatarTrait.Categories.BackHair)
			{
				return Game.Mst.AvatarTraits.FindAll(trait => trait.Category == tagetCategory && trait.SetHair == setHair);
			}
			else
			{
				return Game.Mst.AvatarTraits.FindAll(trait => trait.Category == tagetCategory);
			}
		}

		public MstAvatarTrait FindByOtherPairHairTrait
		{
			get
			{
				if (IsFrontHairCategory)
				{
					// The counterpart must be the opposite hair half with the same SetHair flag
					// and both image paths equal; Find gives null if none exists.
					return Game.Mst.AvatarTraits.Find(trait => trait.IsBackHairCategory && trait.SetHair == this.SetHair && trait.data.maleImagePath == this.data.maleImagePath && trait.data.femaleImagePath == this.data.femaleImagePath);
				}
				else if (IsBackHairCategory)
				{
					return Game.Mst.AvatarTraits.Find(trait => trait.IsFrontHairCategory && trait.SetHair == this.SetHair && trait.data.maleImagePath == this.data.maleImagePath && trait.data.femaleImagePath == this.data.femaleImagePath);
				}
				// Non-hair traits have no counterpart, so they return themselves.
				return this;
			}
		}
	}
}

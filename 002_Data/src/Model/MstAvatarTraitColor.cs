/*
 * Wraps a raw avatar color record, unpacking its packed rgb integer into 0–255 channel values and
 * a Unity Color. It also exposes the image path, a two-digit padded form of that path, and
 * category tests that use MstAvatarTrait's category enum.
 */
using UnityEngine;

namespace Model
{
	public class MstAvatarTraitColor : IIdentifiedModel
	{
		private Data.MstAvatarTraitColor data;
		
		public MstAvatarTraitColor(Data.MstAvatarTraitColor data)
		{
			this.data = data;
		}
		
		public int Id { get { return this.data.id; } }
		public MstAvatarTrait.Categories Category { get { return this.data.category; } }
		/// <summary>
		/// rgb holds red in bits 16–23, green in bits 8–15 and blue in bits 0–7. For example,
		/// 0x336699 gives Red 51, Green 102 and Blue 153.
		/// </summary>
		public int Red { get { return (this.data.rgb >> 16) & 0xFF; } }
		public int Green { get { return (this.data.rgb >> 8) & 0xFF; } }
		public int Blue { get { return (this.data.rgb >> 0) & 0xFF; } }
		/// <summary>
		/// Dividing by 255f maps each channel into Unity's 0..1 range; alpha takes the
		/// three-argument Color constructor's value of 1.
		/// </summary>
		public Color Color { get { return new Color((float)this.Red / 255f, (float)this.Green / 255f, (float)this.Blue / 255f); } }


		//
		// Assets
		//
		
		
		public string ResourcePath { get { return this.data.imagePath; } }
		public string FileNameFormatResourcePath { get { return System.String.Format("{0:00}", int.Parse(this.data.imagePath)); } }


		public bool IsFaceCategory { get { return this.Category == MstAvatarTrait.Categories.Face; } }
		public bool IsEyeCategory { get { return this.Category == MstAvatarTrait.Categories.Eye; } }
		public bool IsMouthCategory { get { return this.Category == MstAvatarTrait.Categories.Mouth; } }
		public bool IsFrontHairCategory { get { return this.Category == MstAvatarTrait.Categories.FrontHair; } }
		public bool IsBackHairCategory { get { return this.Category == MstAvatarTrait.Categories.BackHair; } }
		public bool IsEyeBrowCategory { get { return this.Category == MstAvatarTrait.Categories.EyeBrow; } }
		public bool IsBeardCategory { get { return this.Category == MstAvatarTrait.Categories.Beard; } }
		
		public static MstAvatarTraitColor FindByID(int? id)
		{
			return Game.Mst.AvatarTraitColors.FindById(id);
		}

		public static MstAvatarTrait.Categories ConvertToUsingTraitCategory(MstAvatarTrait.Categories cat)
		{
			// Back hair, eyebrow and beard are all looked up as FrontHair; every other category
			// maps to itself unchanged.
			if (cat == MstAvatarTrait.Categories.BackHair || cat == MstAvatarTrait.Categories.EyeBrow || cat == MstAvatarTrait.Categories.Beard) return MstAvatarTrait.Categories.FrontHair;
			return cat;
		}
	}
}

/*
 * Wraps a raw costume record and resolves its color ids against a supplied color list when
 * constructed. The costume pattern item found through MstItem is cached lazily. Display is read as
 * a string of '1' flags, one position per body part. Thumbnail paths combine the gender letter, a
 * three-digit resource prefix and an optional color prefix. Static finders search the global
 * costume list in Game.Mst.
 */
using UniLinq;
using UnityEngine;
using System.Collections.Generic;

namespace Model
{
	public class MstCostume : IIdentifiedModel
	{
		private Data.MstCostume data;

		public MstCostume(Data.MstCostume data, List<MstCostumeColor> allColors)
		{
			this.data = data;
			// Colors keep the order of the raw color ids, and each one is looked up in allColors,
			// so that list has to hold every referenced color when this runs.
			this.Colors = data.colors.Select(c => allColors.FetchById(c)).ToList();
		}

		public int Id { get { return this.data.id; } }
		public AvatarModel.Gender Gender { get { return this.data.gender; } }
		public int Rarity { get { return this.data.rarity; } }
		public string Name { get { return this.data.name; } }
		public List<MstCostumeColor> Colors { get; private set; }
		public int Crystal { get { return this.data.crystal; } }

		public string ResourcePath { get { return this.data.imagePath; } }
		public string ResourcePrefix { get { return System.String.Format("{0:000}", int.Parse(this.data.imagePath)); } }

		public int RequiredRankLevel { get { return this.data.requiredRankLevel; } }

		public int CostumePatternId { get { return this.data.costumePatternId; } }

		public string Display { get { return this.data.display; } }
		/// <summary>
		/// Rarity 0 marks the costume that FindDefaultCostume picks for each gender.
		/// </summary>
		public bool IsDefaultCostume { get { return this.Rarity == 0; } }

		/// <summary>
		/// Each flag reads one character position of Display; any character other than '1' counts
		/// as false.
		/// </summary>
		public bool IsHat { get { return this.Display[0].ToString() == "1";} }
		public bool IsGlass { get { return this.Display[1].ToString() == "1";} }
		public bool IsTopsL { get { return this.Display[2].ToString() == "1";} }
		public bool IsTopsR { get { return this.Display[3].ToString() == "1";} }
		public bool IsTopsC { get { return this.Display[4].ToString() == "1";} }
		public bool IsTopsB { get { return this.Display[5].ToString() == "1";} }
		public bool IsBottomsL { get { return this.Display[6].ToString() == "1";} }
		public bool IsBottomsR { get { return this.Display[7].ToString() == "1";} }
		public bool IsBottomsC { get { return this.Display[8].ToString() == "1";} }
		public bool IsSkirt { get { return this.Display[9].ToString() == "1";} }
		public bool IsHood { get { return this.Display[10].ToString() == "1";} }
		
		public string ThumbnailPath(MstCostumeColor color = null)
		{
			var prefix = this.Gender == AvatarModel.Gender.Male ? "m" : "f";
			if(color == null)
			{
				// Without a color the name uses a fixed _10 part; for a male costume with image
				// path "5" this gives Thumbnail/Costume/m005/m005_10_thumb.
				return string.Format("Thumbnail/Costume/{0}{1}/{0}{1}_10_thumb", prefix, ResourcePrefix);
			}
			else
			{
				return string.Format("Thumbnail/Costume/{0}{1}/{0}{1}_{2}_thumb", prefix, ResourcePrefix, color.ResourcePrefix);
			}
		}

		public static MstCostume FindByID(int id)
		{
			return Game.Mst.Costumes.Find(c => c.Id == id);
		}

		public static MstCostume FindByPatternID(int id)
		{
			return Game.Mst.Costumes.Find(c => c.CostumePatternId == id);
		}

		public static MstCostume FindDefaultCostume(AvatarModel.Gender gender)
		{
			return Game.Mst.Costumes.Find(c => c.Gender == gender && c.IsDefaultCostume);
		}
		
		MstItem _mstItem;
		public MstItem CostumePattern
		{
			get { 
				// A null lookup result is not cached, so a missing item is searched for again on
				// every access.
				if (_mstItem != null) return _mstItem;
				_mstItem = MstItem.FindById(this.CostumePatternId);
				return _mstItem;
			}
		}
		
		
		
		public bool IsActivatedByRank(int rank) {
			return this.RequiredRankLevel <= rank;
		}
	}
}

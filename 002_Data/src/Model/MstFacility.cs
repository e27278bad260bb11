/*
 * Wraps a raw facility master record, exposing its size, placement flags, asset path, slot
 * settings and unlock levels. It classifies facilities by category into fields, stock farms,
 * trees, decorations, exploration spots and rank facilities. Its construction data is not stored;
 * it is looked up in the global construction list by this facility's id on each access.
 */
using UnityEngine;
using UniLinq;
using System;

namespace Model
{
	public class MstFacility : IIdentifiedModel
	{
		Data.MstFacility data;

		public MstFacility(Data.MstFacility data)
		{
			this.data = data;
		}
		
		public int Id { get { return this.data.id; } }
		public string Name { get { return this.data.name; } }
		public FacilityCategory Category { get { return this.data.category; } }
		public int SizeU { get { return this.data.sizeU; } }
		public int SizeV { get { return this.data.sizeV; } }
		public bool Movable { get { return this.data.movable; } }
		public bool Rotatable { get { return this.data.rotatable; } }
		public string AssetPath { get { return this.data.assetPath; } }
		public Data.MstFacilitySlotConfig SlotConfig { get { return this.data.slotConfig; } }
		public bool Preactivated { get { return this.data.preactivated; } }
		/// <summary>
		/// 身だしなみチェック時の技能タイプ
		/// </summary>
		public Skill.Type ManneriCheckSkillType
		{
			get { return this.data.manneriCheckSkillType; }
		}
		public int RequiredRankLevel { get { return this.data.requiredRankLevel; } }
		public int RequiredLevel { get { return this.data.requiredLevel; } }
		
		public static MstFacility FindByID(int id)
		{
			return Game.Mst.Facilities.FindById(id);
		}
		
		public bool IsPlowField {
			get {
				return this.Category == FacilityCategory.Field;
			}
		}
		public bool IsStockFarm {
			get {
				return this.Category == FacilityCategory.Poultry || this.Category == FacilityCategory.Pasture || this.Category == FacilityCategory.Sheepfold;
			}
		}
		public bool IsTree {
			get {
				// IsActivatedException repeats this tree list, so a new tree category has to be
				// added to both switches for them to agree.
				switch (Category) {
					case FacilityCategory.AppleTree:
					case FacilityCategory.OliveTree:
					case FacilityCategory.RubberTree:
					case FacilityCategory.RasberryTree:
					case FacilityCategory.CherryTree:
					case FacilityCategory.CottonTree:
					case FacilityCategory.MangoTree:
					case FacilityCategory.SilkTree:					
					case FacilityCategory.LemonTree:					
					case FacilityCategory.BananaTree:					
					case FacilityCategory.KakaoTree:					
					case FacilityCategory.PlumTree:					
					case FacilityCategory.CoffeeTree:					
					case FacilityCategory.GrapeTree:					
					case FacilityCategory.CoconutTrees:					
					case FacilityCategory.RapeTrees:
						return true;
					default:
						return false;
				}
			}
		}
		/// <summary>
		/// Accepts church, school and harbor as well as every category that IsTree accepts.
		/// </summary>
		public bool IsActivatedException {
			get {
				switch (Category) {
					case FacilityCategory.Church:
					case FacilityCategory.School:
					case FacilityCategory.Harbor:
					case FacilityCategory.AppleTree:
					case FacilityCategory.OliveTree:
					case FacilityCategory.RubberTree:
					case FacilityCategory.RasberryTree:
					case FacilityCategory.CherryTree:
					case FacilityCategory.CottonTree:
					case FacilityCategory.MangoTree:
					case FacilityCategory.SilkTree:					
					case FacilityCategory.LemonTree:					
					case FacilityCategory.BananaTree:					
					case FacilityCategory.KakaoTree:					
					case FacilityCategory.PlumTree:					
					case FacilityCategory.CoffeeTree:					
					case FacilityCategory.GrapeTree:					
					case FacilityCategory.CoconutTrees:					
					case FacilityCategory.RapeTrees:
					return true;
					default:
					return false;
				}
			}
		}
		public bool IsDecoration
		{
			get
			{
				return Category == FacilityCategory.Decoration;
			}
		}
		public bool IsExploration {
			get {
				return this.Category == FacilityCategory.Sea ||
						this.Category == FacilityCategory.Mountain ||
						this.Category == FacilityCategory.Mine;
			}
		}

		public MstFacilityConstruction Construction {
			// Not cached: each read searches the construction list again by this facility's id.
			get { return MstFacilityConstruction.FindByMstFacilityID(Id); }
		}

		
		public bool IsRankFacility {
			get {
				switch (Category) {
				case FacilityCategory.Nursery:
				case FacilityCategory.House:
				case FacilityCategory.Barn:
				case FacilityCategory.Silo:
				case FacilityCategory.CostumeCabin:
					return true;
				default:
					return false;
				}
			}
		}
		
	}
}

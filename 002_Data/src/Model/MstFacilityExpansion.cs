/*
 * Wraps a raw facility expansion step and builds its ingredient wrappers once when constructed.
 * Steps are found in the global expansion list by id, or as the next step for the same facility.
 */
using UnityEngine;
using UniLinq;
using System.Collections.Generic;

namespace Model
{
	public class MstFacilityExpansion : IIdentifiedModel
	{
		Data.MstFacilityExpansion data;

		public MstFacilityExpansion(Data.MstFacilityExpansion data)
		{
			this.data = data;
			this.Ingredients = data.ingredients.Select(d => new MstFacilityExpansionIngredient(d)).ToList();
		}

		public int Id { get { return this.data.id; } }
		public int MstFacilityId { get { return this.data.mstFacilityId; } }
		public int RequiredLevel { get { return this.data.requiredLevel; } }
		public int SizeIncrease { get { return this.data.sizeIncrease; } }
		public List<MstFacilityExpansionIngredient> Ingredients { get; protected set; }
		
		public static MstFacilityExpansion FindByID(int? id)
		{
			// A null id returns null without searching.
			if (!id.HasValue) return null;
			return Game.Mst.FacilityExpansions.FindById(id);
		}

		public static MstFacilityExpansion NextExpansion(MstFacilityExpansion nowExpansion)
		{
			// Picks the first entry in list order that has the same facility and a larger id, so
			// it yields the immediate next step only when the list is ordered by id.
			return Game.Mst.FacilityExpansions.Find(e => e.MstFacilityId == nowExpansion.MstFacilityId && nowExpansion.Id < e.Id);
		}
	}
}

/*
 * Wraps a raw construction record keyed by facility master id, giving the work load and the
 * intelligence, vitality and crystal multipliers. The static finder returns the first record in
 * Game.Mst whose facility id matches.
 */
using UnityEngine;
using UniLinq;

namespace Model
{
	public class MstFacilityConstruction
	{
		Data.MstFacilityConstruction data;

		public MstFacilityConstruction(Data.MstFacilityConstruction data)
		{
			this.data = data;
		}

		public int MstFacilityId { get { return this.data.mstFacilityId; } }

			public int WorkLoad { get { return this.data.workLoad; } }

		public double IntelligenceMultiplier { get { return this.data.intelligenceMultiplier; } }

		public double VitalityMultiplier { get { return this.data.vitalityMultiplier; } }

		public int CrystalMultiplier { get { return this.data.crystalMultiplier; } }

		public static MstFacilityConstruction FindByMstFacilityID(int mstFacilityId)
		{
			return Game.Mst.FacilityConstructions.Find(c => c.MstFacilityId == mstFacilityId);
		}
	}
}

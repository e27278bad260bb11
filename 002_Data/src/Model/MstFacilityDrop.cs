/*
 * Wraps a raw facility drop record whose item id, money and crystal are each optional, alongside a
 * required item id, and looks drops up by id in the global list.
 */
namespace Model
{
	public class MstFacilityDrop : IIdentifiedModel
	{
		Data.MstFacilityDrop data;

		public MstFacilityDrop(Data.MstFacilityDrop data)
		{
			this.data = data;
		}
		
		public int Id { get { return this.data.id; } }
		public int? MstItemId { get { return this.data.mstItemId; } }
		public int? Money { get { return this.data.money; } }
		public int? Crystal { get { return this.data.crystal; } }
		public int RequiredMstItemId { get { return this.data.requiredMstItemId; } }

		public static MstFacilityDrop FindByID(int id)
		{
			return Game.Mst.FacilityDrops.FindById(id);
		}
	}
}

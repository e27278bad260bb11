/*
 * Another user as seen when visiting, extending User with relationship, facilities, avatars,
 * proposals, kiosk flag and nursery status.
 */
namespace Data
{
	using System.Collections.Generic;

	public class NeighborUser : User
	{
		public UserRelationship relationship;
		public FacilityCollection facilities;
		public AvatarCollection avatars;
		public List<ProposalModel> proposals;
		public bool kioskProductExist;
		public UserSubStatus nerseryStatus;

		/// <summary>
		/// The base User constructor runs first, so a new NeighborUser already has subStatus and
		/// firstCrystalSales set, and here also gets a non-null timer.
		/// </summary>
		public NeighborUser()
		{
			this.timer = new UserTimer();
		}
	}
}

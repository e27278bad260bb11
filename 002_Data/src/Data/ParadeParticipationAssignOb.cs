/*
 * Result of assigning an Ob avatar to a participation: the avatar id and updated participation.
 */
namespace Data
{
	public class ParadeParticipationAssignOb
	{
		public int assignedAvatarId;
		public ParadeParticipation participation;
	}
}

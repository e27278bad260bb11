/*
 * A participation that also carries the FriendParade it belongs to.
 */
namespace Data
{
	using Model;

	public class ParadeParticipationSummary : ParadeParticipation
	{
		public FriendParade parade;
	}
}

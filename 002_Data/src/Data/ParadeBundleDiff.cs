/*
 * Partial parade update holding only the parade and participation list.
 */
namespace Data
{
	using System.Collections.Generic;

	public class ParadeBundleDiff
	{
		public Parade parade;
		public List<ParadeParticipation> participations;
	}
}

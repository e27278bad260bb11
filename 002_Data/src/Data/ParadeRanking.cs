/*
 * A parade ranking page: max and current values plus its ranking records.
 */
namespace Data
{
	using System.Collections.Generic;

	public class ParadeRanking
	{
		public int max;
		public int current;
		public List<ParadeRankingRecord> rankings;
	}
}

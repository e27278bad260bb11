/*
 * Current visitors grouped as plain visitors, shoppers and choppers.
 */
namespace Data
{
	using System.Collections.Generic;

	public class VisitorBundle
	{
		public List<VisitingUser> visitors;
		public List<VisitingShopper> shoppers;
		public List<Chopper> choppers;
	}
}

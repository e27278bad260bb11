/*
 * Result of assigning an Ob avatar: its id and the resulting member list.
 */
namespace Data
{
	using System.Collections.Generic;
	using Model;

	public class ParadeAssignOb
	{
		public int assignedAvatarId;
		public List<ParadeMember> members;
	}
}

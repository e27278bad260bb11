/*
 * A parade member slot: nullable ids, ordinality, origin, Ob flag, foreign owner name and manneri.
 */
namespace Data
{
	using Model;

	public class ParadeMember
	{
		public int? id;
		public int? avatarId;
		public ParadeMemberModel.Ordinality ordinality;
		public ParadeMemberModel.Origin origin;
		public bool isOb;
		public string foreignUserName;
		public int manneri;
	}
}

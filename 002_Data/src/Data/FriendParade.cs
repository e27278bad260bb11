/*
 * A friend's parade as seen by another player: noble type, optional avatar slots used and allowed,
 * timing, finished flag, summary and owner.
 */
namespace Data
{
	using Model;

	public class FriendParade
	{
		public int id;
		public ParadeNobleType nobleType;
		public int maxOptionalAvatarCount;
		public int optionalAvatarCount;
		public GameTime startedAt;
		public GameTime endAt;
		public bool finished;
		public bool isPrince2;
		public ParadeSummary summary;
		public ParadeUser user;
	}
}

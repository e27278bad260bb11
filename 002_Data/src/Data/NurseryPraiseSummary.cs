/*
 * A nursery praise summary from one user: praise count, god and exp points, stat gains, expiry,
 * details and head avatar.
 */
namespace Data
{
	using System.Collections.Generic;

	public class NurseryPraiseSummary
	{
		public int id;
		public int userId;
		public string userNickname;
		public int praiseCount;

		public int godPoint;
		public int expPoint;

		public int vitality;
		public int intelligence;
		public int charm;
		public GameTime expiresAt;
		public List<NurseryPraiseDetail> details;
		public AvatarModel headAvatar;
	}
}

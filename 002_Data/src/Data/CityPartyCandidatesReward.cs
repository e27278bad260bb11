/*
 * Lists candidate NPC avatars for a city party reward, with optional expiry time.
 */
namespace Data
{
	using System.Collections.Generic;

	public class CityPartyCandidatesReward
	{
		public List<NpcAvatarModel> candidates;
		public GameTime? expiresAt;
	}
}

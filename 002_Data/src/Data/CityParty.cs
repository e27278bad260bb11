/*
 * A city party on a trade ship, with optional current avatar, participants and optional expiry.
 */
namespace Data
{
	using System.Collections.Generic;

	public class CityParty
	{
		public int tradeShipId;
		public int? currentAvatarId;
		public List<int> participatedAvatarIds;
		public GameTime? expiresAt;
	}
}

/*
 * Rewards from joining another parade: owner nickname, avatar ids, rank points, exp, money, cheer
 * and time bonus.
 */
namespace Data
{
	using System.Collections.Generic;

	public class ParadeParticipationResult
	{
		public string ownerNickname;
		public List<int> avatarIds;

		public int rankPoint;
		public int exp;
		public int money;

		// 声援
		public int cheerPoint;
		// 時間
		public int timeBonusPoint;
	}
}

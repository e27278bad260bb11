/*
 * The player's participation in another player's parade, with nullable id and expiry, finished
 * flag and members.
 */
namespace Data
{
	using System.Collections.Generic;
	using Model;

	public class ParadeParticipation
	{
		public int? id;

		// 節約型。ユーザ名だけ持ち歩いている。
		public string paradeOwnerName;
		public GameTime? expiresAt;

		public bool finished;

		public List<ParadeMember> members;
	}
}

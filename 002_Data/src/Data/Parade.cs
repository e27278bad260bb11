namespace Data
{
	using System.Collections.Generic;
	using Model;

	/// <summary>
	/// The player's current parade: avatar slot limits, the current noble, total time, nullable
	/// start/end/re-enable times, finished and penalty flags, last change time and members.
	/// </summary>
	public class Parade
	{
		public int maxMandatoryAvatarCount;
		public int maxOptionalAvatarCount;
		public ParadeNoble currentNoble;
		public int totalTime;

		// フィールドは NULL になる可能性があるので nullable型
		public GameTime? startedAt;
		public GameTime? endAt;
		public GameTime? reEnableAt;
		public bool finished;
		public bool penalty;
		public GameTime lastChangedAt;
		public bool isPrince2;
		/// <summary>
		/// Each entry is a ParadeMember that can be the player's own avatar or one from elsewhere,
		/// depending on its origin and isOb fields.
		/// </summary>
		public List<ParadeMember> members;
	}
}

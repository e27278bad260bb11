namespace Data
{
	public class NpcSpouseSchedule
	{
		public int id;
		public int avatarId;
		public GameTime visibleAt;
		/// <summary>
		/// Null until the schedule has been made visible.
		/// </summary>
		public GameTime? visibleUntil;
		public bool candidatesCreated;
	}
}

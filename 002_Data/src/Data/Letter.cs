namespace Data
{
	public class Letter
	{
		public int id;
		public string title;
		public string message;
		/// <summary>
		/// Each gift is null when the letter does not carry it.
		/// </summary>
		public int? money;
		public int? crystal;
		public int? mstItemId;
		public int? mstItemAmount;
		public int? mstDecorationFacilityId;
		public int? mstDecorationFacilityAmount;
		public GameTime sendAt;
		public bool read;
	}
}

namespace Data
{
	public class PollingResult
	{
		/// <summary>
		/// The user's popularity counts, in the form the user model keeps them.
		/// </summary>
		public class Popularity : Model.Popularity
		{
		}

		public bool proposal;
		public bool choppedTreeExist;
		public bool balloonCargoExists;
		public int balloonHelperAmount;
		public int[] purchasedShoppingCartNumbers;
		public bool soldoutKioskProductExist;
		public Popularity popularity;
		public bool praiseExist;
	}
}

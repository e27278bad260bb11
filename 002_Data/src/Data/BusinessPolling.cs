/*
 * Business polling state: a helper amount and the time it ends.
 */
namespace Data
{
	public class BusinessPolling {
		public int helperAmount;
		public GameTime endAt;
	}
}

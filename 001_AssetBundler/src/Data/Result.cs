/*
 * Holds a single boolean outcome, which is false unless set.
 */
namespace Data
{
	public class Result
	{
		public bool result;
	}
}

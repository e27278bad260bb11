/*
 * Ties a facility id to a chopperNickname in one record.
 */
namespace Data
{
	public class Chopper
	{
		public int facilityId;
		public string chopperNickname;
	}
}

/*
 * Carries one integer, increaseRankPoint, from an avatar's retire result.
 */
namespace Data
{
	public class AvatarRetireResult
	{
		public int increaseRankPoint;
	}
}

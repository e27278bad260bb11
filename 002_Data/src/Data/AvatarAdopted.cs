/*
 * Pairs an avatar with the GameTime at which it was last adopted.
 */
namespace Data
{
	public class AvatarAdopted
	{
		public GameTime lastAdoptedAt;
		public AvatarModel avatar;
	}
}

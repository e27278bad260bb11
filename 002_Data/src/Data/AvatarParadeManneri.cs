/*
 * Associates an avatar id with an integer point value for parade manneri.
 */
namespace Data
{
	using Model;

	public class AvatarParadeManneri
	{
		public int avatarId;
		public int point;
	}
}

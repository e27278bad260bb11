/*
 * A neighbour's kiosk: capacity, friend flag, head avatar and its list of products.
 */
namespace Data
{
	using System.Collections.Generic;

	public class NeighberKioskProducts
	{
		public int capacity;
		public bool realOrGameFriend;
		public AvatarModel headAvatar;
		public List<KioskProductModel> kioskProducts;
	}
}

/*
 * Wraps another player's kiosk listing with its capacity, products, friend flag and owner avatar,
 * and fetches that listing by user id through the kiosk API.
 */
using UniRx;
using System.Collections.Generic;

	public class NeighberKioskProductModel
{
	Data.NeighberKioskProducts data;

	public NeighberKioskProductModel(Data.NeighberKioskProducts data)

	{
		this.data = data;
	}

		public int Capacity
	{
		get {
			return data.capacity;
		}
	}

	public List<KioskProductModel> KioskProducts
	{
		get {
			return data.kioskProducts;
		}
	}

	public bool IsFriend
	{
		get {
			// A single data flag that covers both real and in-game friends.
			return data.realOrGameFriend;
		}
	}

	public  AvatarModel ownerAvatar
	{
		get {
			return data.headAvatar;
		}
	}

	public static UniPromise.Promise<NeighberKioskProductModel> NeigherKioskProducts(int userId)
	{
		return Api.KioskApi.NeighberKioskProducts (userId);
	}
}

/*
 * Wraps a trade ship crew slot holding one avatar and a captain flag. The second constructor
 * builds fresh data with only those two fields set, and Avatar resolves the id against the user's
 * avatars on every read.
 */
using UnityEngine;

public class TradeShipAvatarContainerModel : TradeShipContainerModel, Model.IIdentifiedModel {
	Data.TradeShipAvatarContainer data;

	public TradeShipAvatarContainerModel(Data.TradeShipAvatarContainer data) {
		this.data = data;
	}

	public TradeShipAvatarContainerModel(int avatarId, bool isCaptain) : this(new Data.TradeShipAvatarContainer() {
		avatarId = avatarId,
		isCaptain = isCaptain
	}) {
	}

	public int Id { get { return data.id; } }
	public int AvatarId { get { return data.avatarId; } }
	public bool IsCaptain { get { return data.isCaptain; } }
	public Data.TradeShipAvatarContainer Data { get { return data; } }
	/// <summary>
	/// Searches the user's avatar list on each access instead of caching the result.
	/// </summary>
	public AvatarModel Avatar { get { return Game.User.Avatars.Find(a => a.id == AvatarId); } }

}

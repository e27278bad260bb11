/*
 * Read-only view over one avatar's vitality, intelligence and charm differences from trade ship
 * data.
 */
using UnityEngine;

public class TradeShipAvatarAbilityDiffModel {
	Data.TradeShipAvatarAbilityDiff data;

	public TradeShipAvatarAbilityDiffModel(Data.TradeShipAvatarAbilityDiff data) {
		this.data = data;
	}

	public int AvatarId { get { return data.avatarId; } }
	public int Vitality { get { return data.vitality; } }
	public int Intelligence { get { return data.intelligence; } }
	public int Charm { get { return data.charm; } }
}

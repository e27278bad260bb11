/*
 * Repair row whose avatarId is nullable, so the row can exist without an avatar.
 */
namespace Data {
    public struct TradeShipRepairAvatar {
        public int id;
        public int userId;
        public int tradeShipRepairId;
        public int? avatarId;
        public int repairingAbility;
    }
}

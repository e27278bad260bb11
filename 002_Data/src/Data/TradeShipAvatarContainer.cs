/*
 * Links an avatar to a trade ship and flags whether it is captain.
 */
namespace Data {
    public struct TradeShipAvatarContainer {
        public int id;
        public int tradeShipId;
        public int avatarId;
        public bool isCaptain;
    }
}

/*
 * Per-avatar changes to vitality, intelligence and charm from a voyage event.
 */
namespace Data
{
	public class TradeShipAvatarAbilityDiff
	{
		public int avatarId;
		public int vitality;
		public int intelligence;
		public int charm;
	}
}

/*
 * Per-avatar vitality, intelligence and charm values for a nursery praise.
 */
namespace Data {
	public struct NurseryPraiseDetail {
		public int avatarId;
		public int vitality;
		public int intelligence;
		public int charm;
	}
}

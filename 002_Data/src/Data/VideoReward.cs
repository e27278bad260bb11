/*
 * A video reward: completion and received flags, optional crystal or item reward, mushroom type
 * and daily number.
 */
namespace Data
{
	using Model;

	public class VideoReward
	{
		public int id;
		public int userId;
		public bool completed;
		public bool received;
		public int? crystal;
		public int? mstItemId;
		public int? itemAmount;
		public MushroomType mushroomType;
		public int dailyNumber;
	}
}

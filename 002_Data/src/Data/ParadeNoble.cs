/*
 * A noble visiting a parade: type, start time, demand, reception id, anger state with nullable
 * start, end and reason, and deliveries from friends.
 */
namespace Data
{
	using Model;

	public class ParadeNoble
	{
		public int id;
		public int paradeId;
		public ParadeNobleType nobleType;
		public GameTime startedAt;
		public ParadeNobleDemand demand;
		public int evtParadeReceptionId;
		public bool isAngryCountMax;
		// angryStartedAt/angryUntil は NULL になる可能性があるのでnullable型
		public GameTime? angryStartedAt;
		public GameTime? angryUntil;
		public ParadeNobleModel.AngryReason angryReason;
		/// <summary>
		/// Array of deliveries; entries may be ParadeNobleDeliverySummary instances, which extend
		/// ParadeNobleDelivery.
		/// </summary>
		public ParadeNobleDelivery[] friendDeliveries;
	}
}

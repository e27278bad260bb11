/*
 * Extends the delivery model with the delivered amount and the sending friend. FriendDeliveries
 * maps each server entry into one model. Read persists the read flag that the base IsRead looks
 * up.
 */
using System.Collections.Generic;
using UniRx;
using UniLinq;
using UniPromise;

public class ParadeNobleDeliverySummaryModel : ParadeNobleDeliveryModel {
	Data.ParadeNobleDeliverySummary summaryData;

	public ParadeNobleDeliverySummaryModel(Data.ParadeNobleDeliverySummary data) : base(data) {
		this.summaryData = data;
		this.Friend = new FriendUserModel(data.user);
	}

	public int DeliveredAmount { get { return summaryData.deliveredAmount; } }
	public FriendUserModel Friend { get; private set; }

	static public Promise<List<ParadeNobleDeliverySummaryModel>> FriendDeliveries() {
		return Api.ParadeNobleDemandApi.FriendDeliveries().Select(dl => dl.Select(d => new ParadeNobleDeliverySummaryModel(d)).ToList());
	}

	/// <summary>
	/// Marks the local record read and saves it, so later IsRead checks on any model with this id
	/// return true.
	/// </summary>
	public void Read() {
		var record = ParadeDeliveryStorage.FindOrCreate(this.Id);
		record.Read();
		record.Save();
	}
}

/*
 * Holds a noble's demand: either an item, or a costume plus colour, with the required and
 * delivered amounts. Update resolves the master records from the ids. The reward methods scale
 * per-unit values by a delivery amount. The API wrappers patch local fields after success instead
 * of reloading.
 */
using UniRx;
using UniLinq;
using UniPromise;
using Model;

public class ParadeNobleDemandModel {
	Data.ParadeNobleDemand data;

	public ParadeNobleDemandModel(Data.ParadeNobleDemand data) {
		Update(data);
	}

	public MstItem MstItem { get; private set; }
	public MstCostume MstCostume { get; private set; }
	public MstCostumeColor MstCostumeColor { get; private set; }

	public int DeliveredAmount { get { return data.deliveredAmount; } }
	/// <summary>
	/// Can go negative if more than required was delivered. For example, required 10 and delivered
	/// 7 gives 3.
	/// </summary>
	public int RemainAmount { get { return data.requiredAmount - data.deliveredAmount; } }
	public bool IsCompleted { get { return RemainAmount <= 0; } }
	public bool IsItem { get { return MstItem != null; } }
	/// <summary>
	/// Anything that is not an item counts as a costume, so the two flags never disagree.
	/// </summary>
	public bool IsCostume { get { return !IsItem; } }
	public bool HelpRequested { get { return data.helpRequested; } }

	/// <summary>
	/// The item id takes priority. When it is absent, the costume and colour ids are read instead,
	/// and the unused master references are nulled so a demand is never both.
	/// </summary>
	public void Update(Data.ParadeNobleDemand data) {
		this.data = data;

		if (data.mstItemId != null) {
			this.MstItem = Game.Mst.Items.FetchById(data.mstItemId.Value);
			this.MstCostume = null;
			this.MstCostumeColor = null;
		}
		else {
			this.MstCostume = Game.Mst.Costumes.FetchById(data.mstCostumeId.Value);
			this.MstCostumeColor = Game.Mst.CostumeColors.FetchById(data.mstCostumeColorId.Value);
			this.MstItem = null;
		}
	}

	/// <summary>
	/// Per-unit value times the amount. For example, paradePoint 5 and a delivery of 3 give 15. The
	/// same pattern holds for the three methods below.
	/// </summary>
	public int ParadePoint(int deliverAmount) {
		return this.data.paradePoint * deliverAmount;
	}

	public int RankPoint(int deliverAmount) {
		return this.data.rankPoint * deliverAmount;
	}

	public int Exp(int deliverAmount) {
		return this.data.exp * deliverAmount;
	}

	public int Money(int deliverAmount) {
		return this.data.money * deliverAmount;
	}

	/// <summary>
	/// The delivered amount is increased locally only after the server call succeeds. Nothing is
	/// refetched.
	/// </summary>
	public Promise<UniRx.Unit> Deliver(int deliverAmount) {
		return Api.ParadeNobleDemandApi.Deliver(deliverAmount).Done(_ => {
			this.data.deliveredAmount += deliverAmount;
		});
	}

	public Promise<UniRx.Unit> DeliverWithCrystal(int deliverAmount) {
		return Api.ParadeNobleDemandApi.DeliverWithCrystal(deliverAmount).Done(_ => {
			this.data.deliveredAmount += deliverAmount;
		});
	}

	public Promise<UniRx.Unit> RequestHelp() {
		return Api.ParadeNobleDemandApi.RequestHelp().Done(_ => {
			this.data.helpRequested = true;
		});
	}

	public Promise<UniRx.Unit> CancelHelp() {
		return Api.ParadeNobleDemandApi.CancelHelp().Done(_ => {
			this.data.helpRequested = false;
		});
	}
}

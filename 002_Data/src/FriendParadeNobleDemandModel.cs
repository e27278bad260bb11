/*
 * Models a noble's demand in a friend parade: how much must be delivered, how much has been, and
 * the rewards that scale with an amount. Each record resolves either an item, or a costume plus
 * colour, from master data. Deliver posts to the API and refreshes this same instance from the
 * response. A pager model turns a page of raw demands into these models.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using UniRx;
using UniPromise;
using Data;
using Model;

public class FriendParadeNobleDemandModel
{
	Data.FriendParadeNobleDemand data;

	public FriendParadeNobleDemandModel (FriendParadeNobleDemand data)
	{
		Update (data);
	}

	public int Id { get { return data.id; } }
	public ParadeNobleType NobleType { get { return data.nobleType; } }
	/// <summary>
	/// Each reward getter multiplies a per-unit value by the given amount, e.g. paradePoint 15 with
	/// amount 3 gives 45.
	/// </summary>
	public int ParadePoint (int amount) { return data.paradePoint * amount; }
	public int FriendParadePoint (int amount) { return data.friendParadePoint * amount; }
	public int RankPoint (int amount) { return data.rankPoint * amount; }
	public int Exp (int amount) { return data.exp * amount; }
	public int Money (int amount) { return data.money * amount; }
	public Model.MstItem MstItem { get; private set; }
	public Model.MstCostume MstCostume { get; private set; }
	public Model.MstCostumeColor MstCostumeColor { get; private set; }
	public int RequiredAmount { get { return data.requiredAmount; } }
	public int DeliveredAmount { get { return data.deliveredAmount; } }
	public ParadeUserModel User { get; private set; }
	/// <summary>
	/// True once delivered reaches or passes required, e.g. 10 of 10 or 11 of 10.
	/// </summary>
	public bool IsCompleted { get { return RequiredAmount <= DeliveredAmount; } }

	public static Promise<FriendParadeNobleDemandPagerModel> Index (int page)
	{
		return Api.FriendParadeNobleDemandApi.Index(page)
			.Select (d => new FriendParadeNobleDemandPagerModel (d));
	}

	/// <summary>
	/// Update runs before the Select, so the promise resolves with this instance already holding
	/// the returned data.
	/// </summary>
	public Promise<FriendParadeNobleDemandModel> Deliver (int amount)
	{
		return Api.FriendParadeNobleDemandApi.Deliver(this, amount)
			.Done (d => this.Update (d))
			.Select (_ => this);
	}

	void Update (FriendParadeNobleDemand data)
	{
		this.data = data;

		// An item id selects the item branch and clears the costume fields. Otherwise both costume
		// ids are read with .Value, so a record without an item id must carry both, or
		// Nullable.Value throws.
		if (data.mstItemId != null) {
			MstItem = Game.Mst.Items.FetchById (data.mstItemId.Value);
			MstCostume = null;
			MstCostumeColor = null;
		} else {
			MstCostume = Game.Mst.Costumes.FetchById (data.mstCostumeId.Value);
			MstCostumeColor = Game.Mst.CostumeColors.FetchById (data.mstCostumeColorId.Value);
			MstItem = null;
		}

		User = new ParadeUserModel (data.user);
	}
}

public class FriendParadeNobleDemandPagerModel : IPaginatableModel<FriendParadeNobleDemandModel>
{
	Data.Pager<Data.FriendParadeNobleDemand> data;

	public FriendParadeNobleDemandPagerModel (Data.Pager<Data.FriendParadeNobleDemand> data)
	{
		this.data = data;
		// Entries are built once here from the page's raw entries and are not rebuilt later.
		Entries = data.entries.Select (e => new FriendParadeNobleDemandModel(e)).ToList ();
	}

	public int TotalPages { get { return data.totalPages; } }
	public int CurrentPage { get { return data.currentPage; } }
	public int PerPage { get { return data.perPage; } }
	public List<FriendParadeNobleDemandModel> Entries { get; private set; }
}

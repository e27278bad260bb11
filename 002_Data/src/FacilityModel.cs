/*
 * Client-side model of one facility on the user's territory: it holds the server-synced fields,
 * caches master-data lookups and wraps the facility, tree, builder and explorer API calls,
 * changing local state when their promises resolve. Overwrite and UpdateFacility copy server
 * responses into an existing instance. Overwrite reuses slot, builder and explorer objects whose
 * keys match, so callers holding those objects see the new values. Construction progress comes
 * from the Builder list: their combined velocity set against the master workload gives BuildEndAt,
 * and IsBuildEnded and ConstructionStatus are derived from it. Explorer entries track dispatched
 * avatars, their return time and whether each reward was collected.
 */
using System;
using System.Collections.Generic;
using Data;
using UniLinq;
using Model;
using UniRx;
using UniPromise;
using Mathf = UnityEngine.Mathf;
using Debug = UnityEngine.Debug;
using Newtonsoft.Json;
using UniPromise.UniRxBridge;

public class FacilityModel : BaseModel
{
	/// <summary>
	/// A tree counts as withered once totalCollected reaches this value; for example, 14
	/// collections is not withered and 15 is.
	/// </summary>
	const int FETCH_LIMIT = 15;
	public const int DESTROY_GAIN_EXP_POINT = 1;
	public const int DESTROY_GAIN_RANK_POINT = 1;
	public const int DESTROY_GAIN_ITEM_AMOUNT = 1;

	// --------------- api params ---------------
	public int mstFacilityId;
	public int? assignedAvatarId;
	public int? mstFacilityExpansionId;
	public int? capacity;
	public Direction direction;
	/// <summary>
	/// Null u and v mean the facility is not placed; Create, Move and Set read u.Value and v.Value,
	/// so they throw while these are null.
	/// </summary>
	public int? u;
	public int? v;
	public int totalCollected;

	public int? mstFacilityDropId;
	public GameTime? operationalAt;
	public bool activated;

	public List<FacilitySlotModel> slots = new List<FacilitySlotModel>();

	public List<Builder> builders = new List<Builder>();
	public List<Explorer> explorers = new List<Explorer>();

	/// <summary>
	/// Invoked once Create's server call succeeds, after id, slots and drop id are copied.
	/// </summary>
	public Action onCreated;

	public enum Direction
	{
		Front,
		Back,
	}

	public FacilityModel()
	{
	}

	/// <summary>
	/// Assigning MstFacility also sets mstFacilityId; a tree is activated from the start only when
	/// its master row is preactivated.
	/// </summary>
	public FacilityModel(Model.MstFacility mstFacility)
	{
		MstFacility = mstFacility;
		activated = mstFacility.Preactivated;
	}

	public void Overwrite(FacilityModel other)
	{
		id = other.id;
		mstFacilityId = other.mstFacilityId;
		assignedAvatarId = other.assignedAvatarId;
		mstFacilityExpansionId = other.mstFacilityExpansionId;
		capacity = other.capacity;
		direction = other.direction;
		u = other.u;
		v = other.v;
		totalCollected = other.totalCollected;

		mstFacilityDropId = other.mstFacilityDropId;
		operationalAt = other.operationalAt;
		activated = other.activated;

		// When the local list is null, the other model's list is taken by reference, so both
		// models then share it.
		if (slots == null)
		{
			slots = other.slots;
		}
		else
		{
			// remove outside of slots
			slots.RemoveAll(s => !other.slots.Exists(ns => ns.id == s.id));

			// overwrite over 2nd loop
			foreach (var newSlot in other.slots)
			{
				var current = slots.Find(s => s.id == newSlot.id);
				if (current == null)
				{
					slots.Add(newSlot);
				}
				else
				{
					current.Overwrite(newSlot);
				}
			}
		}

		if (builders == null)
		{
			builders = other.builders;
		}
		else
		{
			// Builders are rebuilt in the response's order, reusing a local builder when
			// FuzzyEqual matches it.
			var list = new List<Builder>();
			foreach (var newBuilder in other.builders)
			{
				var current = builders.Find(b => b.FuzzyEqual(newBuilder));
				if (current != null)
				{
					// Removing the matched builder stops a second incoming builder from matching
					// the same local one.
					builders.Remove(current);
					current.Overwrite(newBuilder);
				}
				else
				{
					current = newBuilder;
				}

				list.Add(current);
			}

			// Clear and AddRange keep the same list instance rather than swapping in the new list.
			builders.Clear();
			builders.AddRange(list);
		}

		if (explorers == null)
		{
			explorers = other.explorers;
		}
		else
		{
			// remove outside of explorers
			explorers.RemoveAll(e => !other.explorers.Exists(ne => ne.avatarId == e.avatarId));

			// overwrite over 2nd loop
			foreach (var newExplorer in other.explorers)
			{
				var current = explorers.Find(e => e.avatarId == newExplorer.avatarId);
				if (current == null)
				{
					explorers.Add(newExplorer);
				}
				else
				{
					current.Overwrite(newExplorer);
				}
			}
		}

		// Clears both caches so the next access looks up rows for the new ids.
		mstFacility = null;
		mstFacilityExpansion = null;
	}

	public int U
	{
		get
		{
			// Unplaced facilities report 0 here; IsUnseted is what tells them apart from a
			// facility placed at 0.
			return u ?? 0;
		}
		set
		{
			u = value;
		}
	}

	public int V
	{
		get
		{
			return v ?? 0;
		}
		set
		{
			v = value;
		}
	}

	public bool IsOperational
	{
		get
		{
			// A null operationalAt means the facility has not become operational.
			return operationalAt != null && operationalAt <= GameTime.Now;
		}
	}

	public bool IsExistUtilizingSlotModel
	{
		get
		{
			return slots.Exists(s => s.IsCompleted == false);
		}
	}

	public bool IsFelled
	{
		get { return MstFacility.IsTree && !activated; }
	}

	public bool IsWithered
	{
		// True for a tree once totalCollected is FETCH_LIMIT or more.
		get { return MstFacility.IsTree && !(totalCollected < FETCH_LIMIT); }
	}

	public bool IsUnseted
	{
		// True for a facility that is not new and has no coordinates, as after Unset.
		get { return !IsNew && u == null && v == null; }
	}

	public int Capacity
	{
		get
		{
			return capacity ?? 0;
		}
		set
		{
			capacity = value;
		}
	}

	Model.MstFacility mstFacility;
	public Model.MstFacility MstFacility
	{
		get
		{
			// The lookup is cached only when it finds a row; a null result is looked up again on
			// the next access.
			if (mstFacility == null)
			{
				mstFacility = Model.MstFacility.FindByID(mstFacilityId);
			}
			return mstFacility;
		}
		set
		{
			mstFacility = value;
			// Keeps mstFacilityId in step with the cached row; a null value throws here.
			mstFacilityId = mstFacility.Id;
		}
	}

	Model.MstFacilityExpansion mstFacilityExpansion;
	public Model.MstFacilityExpansion NextExpansion
	{
		get
		{
			if (mstFacilityExpansion == null)
			{
				mstFacilityExpansion = Model.MstFacilityExpansion.FindByID(mstFacilityExpansionId);
			}
			return mstFacilityExpansion;
		}
	}

	public Model.MstFacilityDrop Drop
	{
		get
		{
			// Not cached; a null drop id is looked up as 0.
			return Model.MstFacilityDrop.FindByID(mstFacilityDropId ?? 0);
		}
	}

	public bool CanBuild(UserModel user)
	{
		return IsAvailableRank(user) && IsAvailableLevel(user);
	}

	public bool IsAvailableRank(UserModel user)
	{
		return user.Rank.Level >= MstFacility.RequiredRankLevel;
	}

	bool IsAvailableLevel(UserModel user)
	{
		return user.Level >= MstFacility.RequiredLevel;
	}

	public void SetTransform(int u, int v, Direction direction)
	{
		U = u;
		V = v;
		this.direction = direction;
	}

	public int MaxSlotNumber()
	{
		var result = 0;
		foreach (var s in slots)
		{
			if (result < s.slotNumber)
			{
				result = s.slotNumber;
			}
		}
		return result;
	}

	/// <summary>
	/// Read and written through a local FacilityStorage record, separate from the activated field;
	/// the getter may create that record.
	/// </summary>
	public bool ShowedBuildComplete
	{
		get { return FacilityStorage.FindOrCreate(this).activated; }
		set
		{
			var record = FacilityStorage.FindOrCreate(this);
			record.activated = value;
			record.Save();
		}
	}

	/// <summary>
	/// Does nothing when no further expansion exists. After the server succeeds, capacity grows by
	/// SizeIncrease and the ingredients are used; NextExpansion must be read before
	/// UpdateNextExpansion moves it to the following row.
	/// </summary>
	public Promise<Unit> Expand(ItemCollection items)
	{
		if (NextExpansion == null)
		{
			return UnitPromise.Resolved;
		}

		return Api.FacilityApi.Expand(this).Done(_ =>
		{
			Capacity += NextExpansion.SizeIncrease;
			foreach (var i in NextExpansion.Ingredients)
			{
				items.UseItem(i.MstItemId, i.Amount);
			}
			UpdateNextExpansion();
		});
	}

	public Promise<Unit> ExpandWithCrystal(ItemCollection items)
	{
		if (NextExpansion == null)
		{
			return UnitPromise.Resolved;
		}

		// Same as Expand, except each ingredient is reduced by at most the amount held; for
		// example, a need of 5 with 3 owned removes 3.
		return Api.FacilityApi.AlchemizeExpand(this).Done(_ =>
		{
			Capacity += NextExpansion.SizeIncrease;
			foreach (var i in NextExpansion.Ingredients)
			{
				var item = items.FindByMstID(i.MstItemId);
				item.DecreaseAmount(Mathf.Clamp(i.Amount, 0, item.amount));
			}
			UpdateNextExpansion();
		});
	}

	/// <summary>
	/// Resolves with this instance rather than the returned model, copying only id, slots and drop
	/// id from the server response.
	/// </summary>
	public Promise<FacilityModel> Create(bool payWithCrystal, bool editMode=false)
	{
		return Api.FacilityApi.Create(MstFacility, u.Value, v.Value, direction, payWithCrystal, editMode)
			.Done((FacilityModel model) =>
			{ 
				this.id = model.id;
				this.slots = model.slots;
				this.mstFacilityDropId = model.mstFacilityDropId;

				if (onCreated != null)
				{
					onCreated();
				}
			})
			.Select(m => this);
	}

	public Promise<Unit> Move()
	{
		return Api.FacilityApi.Move(this, u.Value, v.Value, direction);
	}

	public Promise<Unit> Activate(Action onSuccess = null, Action onError = null)
	{
		return Api.FacilityApi.Activate(this).Done(_ =>
		{
			this.activated = true;
		});
	}

	/// <summary>
	/// Places the facility through the server, then copies the returned fields; u, v and slots keep
	/// their local values.
	/// </summary>
	public Promise<FacilityModel> Set()
	{
		return Api.FacilityApi.Set(mstFacilityId, u.Value, v.Value, direction)
			.Done((FacilityModel model)=> UpdateFacility(model))
			.Select(m => this);
	}

	public static Promise<List<FacilityModel>> BulkSet(int mstFacilityId, List<FacilityModel> facilities)
	{
		// Each facility passed in is updated from the returned model at the same position; extra
		// entries on either side are left untouched.
		return Api.FacilityApi.BulkSet(mstFacilityId, facilities)
			.Done(models =>
			{
				// Each facility passed in is updated from the returned model at the same position.
				for (int i = 0; i < Math.Min(models.Count, facilities.Count); i++) facilities[i].UpdateFacility(models[i]);
			});
	}

	public static Promise<List<FacilityModel>> BulkBuyAndSet(int mstFacilityId, List<FacilityModel> facilities, bool isCrystal)
	{
		return Api.FacilityApi.BulkBuyAndSet(mstFacilityId, facilities, isCrystal, false)
			.Done(models =>
				{
					for (int i = 0; i < Math.Min(models.Count, facilities.Count); i++) facilities[i].UpdateFacility(models[i]);
				});
	}

	/// <summary>
	/// Same call as BulkBuyAndSet but with the final flag true.
	/// </summary>
	public static Promise<List<FacilityModel>> BulkBuy(int mstFacilityId, List<FacilityModel> facilities, bool isCrystal)
	{
		return Api.FacilityApi.BulkBuyAndSet(mstFacilityId, facilities, isCrystal, true)
			.Done(models =>
			{
				for (int i = 0; i < Math.Min(models.Count, facilities.Count); i++) facilities[i].UpdateFacility(models[i]);
			});
	}

	/// <summary>
	/// Copies only scalar fields; slots, builders, explorers, position and drop id are not changed,
	/// and the cached master rows are not cleared.
	/// </summary>
	public void UpdateFacility(FacilityModel facility)
	{
		id = facility.id;
		mstFacilityId = facility.mstFacilityId;
		assignedAvatarId = facility.assignedAvatarId;
		capacity = facility.capacity;
		activated = facility.activated;
		direction = facility.direction;
		mstFacilityExpansionId = facility.mstFacilityExpansionId;
		totalCollected = facility.totalCollected;
		operationalAt = facility.operationalAt;
	}

	public Promise<Unit> Unset()
	{
		// The position is cleared locally before the request is sent.
		u = null;
		v = null;

		return Api.FacilityApi.Unset(this);
	}

	/// <summary>
	/// Moves to the following expansion row, or to none when no row follows or that row belongs to
	/// another master facility. For example, if the current level is the last one for facility 7
	/// and the next row is for facility 8, the result is none.
	/// </summary>
	public void UpdateNextExpansion()
	{
		var current = NextExpansion;
		var next = Model.MstFacilityExpansion.NextExpansion(current);

		if (next == null || next.MstFacilityId != mstFacilityId)
		{
			mstFacilityExpansionId = null;
			mstFacilityExpansion = null;
		}
		else
		{
			mstFacilityExpansionId = next.Id;
			mstFacilityExpansion = next;
		}
	}

	public Promise<Unit> PurchaseAnimal(bool withCrystal)
	{
		// Capacity is increased locally before the request is sent.
		Capacity++;

		if (withCrystal)
		{
			return Api.FacilityApi.PurchaseAnimalWithCrystal(this);
		}
		else
		{
			return Api.FacilityApi.PurchaseAnimal(this);
		}
	}

	public Promise<Unit> ForceRipen()
	{
		return Api.TreeApi.ForceRipen(this)
			.Done(_ =>
			{
				// Once the server accepts, every slot has TreeChopTime applied.
				slots.ForEach(s => s.TreeChopTime());
			});
	}

	/// <summary>
	/// On a conflict response the tree is marked inactive and the response body is parsed as a
	/// ChopDownConflict for the callback.
	/// </summary>
	public void ChopDown(Action onSuccess, Action<ChopDownConflict> onConflict)
	{
		Api.TreeApi.ChopDown(this)
			.Done(_ =>
			{
				if (onSuccess != null) onSuccess();
			})
			.Conflict((string msg) =>
				{
					activated = false;
					if (onConflict != null) onConflict(JsonConvert.DeserializeObject<ChopDownConflict>(msg));
				});
	}

	public void ChopDownAlchemize(Action onSuccess, Action<ChopDownConflict> onConflict)
	{
		Api.TreeApi.ChopDownWithAlchemize(this)
			.Done(_ =>
			{
				if (onSuccess != null) onSuccess();
			})
			.Conflict((string msg) =>
				{
					activated = false;
					if (onConflict != null) onConflict(JsonConvert.DeserializeObject<ChopDownConflict>(msg));
				});
	}

	public void NeighborChopDown(int userId, Action onSuccess, Action<ChopDownConflict> onConflict)
	{
		Api.NeighborApi.ChopDown(this, userId)
			.Done(_ =>
			{
				// Unlike the own-tree variants, the neighbor chop marks the tree inactive on
				// success as well as on conflict.
				activated = false;
				if (onSuccess != null) onSuccess();
			})
			.Conflict((string msg) =>
				{
					activated = false;
					if (onConflict != null) onConflict(JsonConvert.DeserializeObject<ChopDownConflict>(msg));
				});
	}

	public void NeighborChopDownWithAlchemize(int userId, Action onSuccess, Action<ChopDownConflict> onConflict)
	{
		Api.NeighborApi.ChopDownWithAlchemize(this, userId)
			.Done(_ =>
			{
				activated = false;
				if (onSuccess != null) onSuccess();
			})
			.Conflict((string msg) =>
				{
					activated = false;
					if (onConflict != null) onConflict(JsonConvert.DeserializeObject<ChopDownConflict>(msg));
				});
	}

	public Promise<Unit> CollectTree(Action onSuccess = null)
	{
		return Api.TreeApi.Collect(this);
	}

	public static Promise<FacilitiesAndStoredFacilities> StoredAndOnTerritory()
	{
		return Api.FacilityApi.StoredAndOnTerritory();
	}

	public static FacilityModel CreateDummyModel(Model.MstFacility mstFacility, int facilityId, int u, int v, Direction direction)
	{
		var model = new FacilityModel(mstFacility);
		model.id = facilityId;
		model.SetTransform(u, v, direction);

		return model;
	}

	/// <summary>
	/// Without a layout or stock, the model has no id. Otherwise it takes the stock with the lowest
	/// facilityId for this master facility and copies that facility's slots, tree state and animal
	/// capacity from the layout.
	/// </summary>
	public static FacilityModel CreateDummyModel(Model.MstFacility mstFacility, LayoutModel layout)
	{
		var model = new FacilityModel(mstFacility);

		if (layout != null)
		{
			var stocks = layout.FindStocks(model.mstFacilityId);

			if (stocks.Count > 0)
			{
				var stock = stocks.OrderBy(s => s.facilityId).First();

				var facilityId = stock.facilityId;
				model.id = stock.facilityId;

				layout.FindSlots(facilityId).ForEach(s =>
				{
					model.slots.Add(FacilitySlotModel.CreateDummyModel(s));
				});

				var treeFacility = layout.FindTreeFacility(facilityId);
				if (treeFacility != null)
				{
					model.activated = treeFacility.activated;
					model.totalCollected = treeFacility.totalCollected;
				}

				var animalFacility = layout.FindAnimalFacility(facilityId);
				if (animalFacility != null)
				{
					model.capacity = animalFacility.capacity;
				}
			}
		}

		return model;
	}

	/// <summary>
	/// Checked in order: operational with builders, already activated, then the computed end time.
	/// With no builders and not activated, the build is not ended.
	/// </summary>
	public bool IsBuildEnded
	{
		get
		{
			if (IsOperational && builders.Count > 0)
			{
				return true;
			}

			if (activated)
			{
				return true;
			}

			var end = BuildEndAt();
			if (end == null)
			{
				return false;
			}

			return end.Value <= GameTime.Now;
		}
	}

	/// <summary>
	/// Each builder adds its velocity from startAt until four game years later. Boundary times are
	/// sorted, and each interval removes velocity × length from the remaining workload. In the
	/// interval where the remainder fits, the end is that interval's start plus ceil(remainder /
	/// velocity). For example, a workload of 100 and one builder of velocity 2 starting at T ends
	/// at T+50s. The result is null when the intervals never cover the workload.
	/// </summary>
	public GameTime? BuildEndAt()
	{
		if (builders.Count == 0)
		{
			return null;
		}

		double power = MstFacility.Construction.WorkLoad;

		var ts = new List<GameTime>();

		foreach (var builder in builders)
		{
			ts.Add(builder.startAt);
			ts.Add(builder.startAt.AddSeconds(Game.Config.GameYear * 4));
		}

		ts.Sort((l, r) => (l < r) ? -1 : 1);

		for (int i = 0; i < ts.Count - 1; i++)
		{
			var velocity = 0.0;

			foreach (var builder in builders)
			{
				var e = builder.startAt.AddSeconds(Game.Config.GameYear * 4);

				// Only builders active at the interval's start count toward its velocity.
				if (builder.startAt <= ts[i] && ts[i] < e)
				{
					velocity += builder.velocity;
				}
			}

			var work = velocity * (ts[i + 1] - ts[i]).TotalSeconds;

			if (power <= work)
			{
				var t = ts[i];
				var s = Math.Ceiling(power / velocity);
				var r = t.AddSeconds(s);

				Debug.Log("THE END." + r);

				return r;
			}
			else
			{
				power -= work;
			}
		}

		return null;
	}

	/// <summary>
	/// New builders start now and are added both to this model and to the returned list. Then every
	/// builder, old or new, has its endAt cut to the computed build end. The server call is fired
	/// without waiting for its result.
	/// </summary>
	public List<Builder> CreateBuilders(List<AvatarModel> avatars)
	{
		var list = new List<Builder>();
		var start = GameTime.Now;

		foreach (var avatar in avatars)
		{
			var builder = new Builder
			{
				avatarId = (int)avatar.id,
				facilityId = (int)id,
				startAt = start,
				endAt = start.AddSeconds(Game.Config.GameYear * 4),
				velocity = avatar.ability.ConstrucitonPower(MstFacility),
				Avatar = avatar 
			};

			builders.Add(builder);
			list.Add(builder);
		}

		var end = BuildEndAt();
		foreach (var builder in builders)
		{
			if (end != null)
			{
				if (end != null && builder.endAt > end)
				{
					builder.endAt = (GameTime)end;
				}
			}
		}
		Api.FacilityBuilderApi.CreateBuilders(this, avatars);

		return list;
	}

	public Promise<Unit> ReduceBuilders()
	{
		// On success the facility becomes operational from now.
		return Api.FacilityBuilderApi.Reduce(this).Done(_ => operationalAt = GameTime.Now);
	}

	/// <summary>
	/// Set true when CompleteBuilders starts and cleared only when that request succeeds.
	/// </summary>
	public bool IsConnectingCompleteBuilders { get; set; }

	public Promise<Unit> CompleteBuilders()
	{
		IsConnectingCompleteBuilders = true;
		return Api.FacilityBuilderApi.Complete(this)
			.Done(_ => IsConnectingCompleteBuilders = false);
	}

	public class Construction
	{
		public enum Status
		{
			Waiting,
			Constructing,
			Completed
		}
	}

	/// <summary>
	/// Completed takes priority, so an ended build reports Completed even with no active builder.
	/// </summary>
	public Construction.Status ConstructionStatus
	{
		get
		{
			bool hasWorker = false;

			foreach (var b in builders)
			{
				if (b.IsEnd)
				{
					continue;
				}

				hasWorker = true;
				break;
			}

			if (IsBuildEnded)
			{
				return Construction.Status.Completed;
			}
			else if (!hasWorker)
			{
				return Construction.Status.Waiting;
			}

			return Construction.Status.Constructing;
		}
	}

	public bool IsConstructionComplete(UserModel user)
	{
		// A facility with zero workload counts as complete as soon as the user meets the rank and
		// level requirements.
		if (MstFacility.Construction != null && MstFacility.Construction.WorkLoad == 0 && CanBuild(user))
		{
			return true;
		}
		if (IsBuildEnded)
		{
			return true;
		}

		return false;
	}

	public class Builder
	{
		public int avatarId;
		public int facilityId;
		public GameTime startAt;
		public GameTime endAt;
		public double velocity;

		AvatarModel avatar;
		public AvatarModel Avatar
		{
			set
			{
				avatar = value;
			}
			get
			{
				return avatar;
			}
		}

		public bool IsEnd
		{
			get
			{
				return endAt <= GameTime.Now;
			}
		}

		/// <summary>
		/// Builders match on avatar id when both have one. Otherwise they match when facility and
		/// velocity are equal, so two avatar-less builders with the same velocity on one facility
		/// count as the same.
		/// </summary>
		public bool FuzzyEqual(Builder other)
		{
			if (this.avatarId != 0 && other.avatarId != 0)
			{
				return this.avatarId == other.avatarId;
			}

			return this.facilityId == other.facilityId && this.velocity == other.velocity;
		}

		public void Overwrite(Builder other)
		{
			this.avatarId = other.avatarId;
			this.facilityId = other.facilityId;
			this.startAt = other.startAt;
			this.endAt = other.endAt;
			this.velocity = other.velocity;
		}
	}

	/// <summary>
	/// Each explorer's return time is set locally to now plus GoingDuration before the request is
	/// sent.
	/// </summary>
	public Promise<List<Explorer>> CreateExplorers(List<Explorer> explorers, bool useCrystal)
	{
		explorers.ForEach(e =>
		{
			e.returnAt = GameTime.Now.AddSeconds(e.GoingDuration);
		});
		return Api.FacilityExplorerApi.Create(this, explorers, useCrystal);
	}

	public Promise<Unit> ForceReturnExplorers()
	{
		// Return times are set to now locally before the server is asked.
		explorers.ForEach(e =>
		{
			e.returnAt = GameTime.Now;
		});

		return Api.FacilityExplorerApi.ForceReturn(this);
	}

	public Promise<Unit> CompleteExplorers()
	{
		return Api.FacilityExplorerApi.Complete(this);
	}

	public class Explorer
	{
		public int? id;
		public int avatarId;
		public int facilityId;
		public int mstItemRecipeId;
		public int? mstFacilityDropId;
		public bool obtainReceipt;
		public bool dropReceipt;
		public bool useTool;
		public GameTime returnAt;

		MstItemRecipe mstItemRecipe;
		Model.MstFacilityDrop mstFacilityDrop;


		/// <summary>
		/// Uses the first ingredient of the first recipe for the facility; with no recipe or
		/// ingredient, the indexing throws.
		/// </summary>
		public static int ToolItemId(int mstFacilityId)
		{
        	var recipe = MstItemRecipe.FindAllRecipeByFacilityID(mstFacilityId);
			return recipe[0].Ingredients[0].MstItemId;
		}
        
		public MstItemRecipe ObtainRecipe
		{
			get
			{
				if (mstItemRecipe == null)
				{
					mstItemRecipe = MstItemRecipe.FindById(mstItemRecipeId);
				}
				return mstItemRecipe;
			}
			set
			{
				mstItemRecipe = value;
				mstItemRecipeId = value.Id;
			}
		}

		public Model.MstFacilityDrop Drop
		{
			get
			{
				if (mstFacilityDropId == null)
				{
					return null;
				}

				if (mstFacilityDrop == null)
				{
					mstFacilityDrop = Model.MstFacilityDrop.FindByID((int)mstFacilityDropId);
				}
				return mstFacilityDrop;
			}
		}

		public Model.MstItem ObtainMstItem
		{
			get
			{
				return ObtainRecipe.MstItem;
			}
		}

		public Model.MstItem DropMstItem
		{
			get {
				if (Drop == null || Drop.MstItemId == null)
				{
					return null;
				}

				return Model.MstItem.FindById((int)Drop.MstItemId);
			}
		}

		public bool IsDropCrystal
		{
			get
			{
				// True only when the drop exists and has a positive crystal amount.
				return Drop != null && Drop.Crystal != null && Drop.Crystal > 0;
			}
		}

		public bool IsExistObtainItem
		{
			get
			{
				return obtainReceipt == false;
			}
		}

		public bool IsExistDropItem
		{
			get
			{
				// True when the drop has an item or crystals and the drop reward has not been
				// received.
				return (Drop != null && Drop.MstItemId != null || IsDropCrystal) && dropReceipt == false;
			}
		}

		public bool IsReturn
		{
			get
			{
				return returnAt <= GameTime.Now;
			}
		}

		AvatarModel _avatar;
		public AvatarModel Avatar
		{
			get
			{
				return _avatar;
			}
			set
			{
				_avatar = value;
				if (value != null)
				{
					this.avatarId = (int)value.id;
				}
			}
		}

		/// <summary>
		/// Looks up the owning facility through FacilityManager. Exploration facilities give 3600
		/// seconds; any other kind logs an error and gives 0.
		/// </summary>
		public int GoingDuration
		{
			get
			{
				var duration = 0;

				var facilityModel = SingletonBehaviour<FacilityManager>.Instance.FindModelById(facilityId);

				if (facilityModel.MstFacility.IsExploration)
				{
					duration = 3600;

				}
				else
				{
					Debug.LogError("FacilityCategory is not QuestType!!!!!");
				}

				return duration;
			}
		}

		public Promise<Unit> CollectObtainItem()
		{
			return Collect("obtain")
				.Done(_ =>
				{
					obtainReceipt = true;
				});
		}

		public Promise<Unit> CollectDropItem()
		{
			return Collect("drop")
				.Done(_ =>
				{
					dropReceipt = true;
				});
		}

		/// <summary>
		/// The type is "obtain" or "drop"; the matching receipt flag is set only after the server
		/// succeeds.
		/// </summary>
		Promise<Unit> Collect(string type)
		{
			return Api.FacilityExplorerApi.Collect(this, type);
		}

		public void Overwrite(Explorer other)
		{
			id = other.id;
			avatarId = other.avatarId;
			facilityId = other.facilityId;
			mstItemRecipeId = other.mstItemRecipeId;
			mstFacilityDropId = other.mstFacilityDropId;
			obtainReceipt = other.obtainReceipt;
			dropReceipt = other.dropReceipt;
			useTool = other.useTool;
			returnAt = other.returnAt;
		}
	}
}

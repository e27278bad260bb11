/*
 * Loads, places, swaps and looks up farm facilities. Each saved model is first placed as a shop
 * mockup sized to its footprint, and the mockup's onLoaded callback replaces it with the real
 * facility. Two lists are kept in step: `facilities` holds the objects on the field (mirrored into
 * FarmRoot by PutToField and RemoveFromField), and `facilityCollection` holds the models (mirrored
 * into Game.User). Layout switches split the facilities into move, remove and create lists for
 * SwitchLayoutRoutine, which resolves a Deferred once all creates have been issued. Prefabs pass
 * through InstantiateFacilityRoutine, which waits first for the asset and then for IsStandBy.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UniPromise;
using UniRx;

/// <summary>
/// Coroutines for placement, layout switching and polling all run on this component, so they depend
/// on it staying alive and enabled.
/// </summary>
public class FacilityManager : SingletonBehaviour<FacilityManager> {
	/// <summary>
	/// Layer that InstantiateUIFacility puts on every object in a UI facility's hierarchy.
	/// </summary>
	const string ignoreLayerName = "Ignore";
	[SerializeField]
	Prefab construction3x3;
	[SerializeField]
	Prefab apparelBreak;
	[SerializeField]
	Prefab constructionPit;
	[SerializeField]
	Prefab constructionMountain;
	[SerializeField]
	Prefab constructionSea;

	// 再建モック施設
	[SerializeField]
	Prefab shopMock1x1;
	/// <summary>
	/// InstantiateMockup picks one of these by the master SizeU x SizeV. Any size it does not list,
	/// such as 4x3 or 1x1, falls back to shopMock1x1.
	/// </summary>
	[SerializeField]
	Prefab shopMock1x2;
	[SerializeField]
	Prefab shopMock1x3;
	[SerializeField]
	Prefab shopMock2x1;
	[SerializeField]
	Prefab shopMock2x2;
	[SerializeField]
	Prefab shopMock2x3;
	[SerializeField]
	Prefab shopMock3x1;
	[SerializeField]
	Prefab shopMock3x2;
	[SerializeField]
	Prefab shopMock3x3;
	[SerializeField]
	Prefab shopMock4x4;

	/// <summary>
	/// Inspector entry that pins every model of a category to a fixed cell and facing. Lookups use
	/// List.Find, so only the first entry for a category counts. The category defaults to the cast
	/// value -1 rather than the enum's first member.
	/// </summary>
	[Serializable]
	class OverrideUVDirection {
		public Model.FacilityCategory category = (Model.FacilityCategory)(-1);
		public GridUV uv;
		public FacilityModel.Direction direction;
	}

	/// <summary>
	/// Destination cell and facing for one move during a layout switch.
	/// </summary>
	class LayoutEditPosition {
		public GridUV uv;
		public FacilityModel.Direction direction;

		public LayoutEditPosition(GridUV uv, FacilityModel.Direction direction) {
			this.uv = uv;
			this.direction = direction;
		}
	}

	/// <summary>
	/// Pairs a facility that already exists on the field with its destination; SwitchLayoutRoutine
	/// applies it through LayoutMove.
	/// </summary>
	class LayoutMoveInfo {
		public FacilityBase facility;
		public LayoutEditPosition position;

		public LayoutMoveInfo(FacilityBase facility, GridUV uv, FacilityModel.Direction direction) {
			this.facility = facility;
			position = new LayoutEditPosition(uv, direction);
		}
	}

	/// <summary>
	/// Wraps a model that SwitchLayoutRoutine must place through LayoutCreate.
	/// </summary>
	class LayoutCreateInfo {
		public FacilityModel model;

		public LayoutCreateInfo(FacilityModel model) {
			this.model = model;
		}
	}

	[SerializeField]
	List<OverrideUVDirection> overrideUVDirection;

	[SerializeField]
	Material swingTreeMaterial;
	/// <summary>
	/// Read-only accessors so other components can share these materials.
	/// </summary>
	public Material SwingTreeMaterial { get { return swingTreeMaterial; } }
	[SerializeField]
	Material swingFarmMaterial;
	public Material SwingFarmMaterial { get { return swingFarmMaterial; } }
	[SerializeField]
	Material swingCherryTreeMaterial;
	public Material SwingCherryTreeMaterial { get { return swingCherryTreeMaterial; } }

	/// <summary>
	/// Models known to the manager, decorations included.
	/// </summary>
	FacilityCollection facilityCollection = new FacilityCollection();
	/// <summary>
	/// Facilities currently on the field, including mockups until their onLoaded swap runs; every
	/// Find and FindAll reads this list.
	/// </summary>
	List<FacilityBase> facilities = new List<FacilityBase>();
	/// <summary>
	/// Chopper list from the last InitializeChoppers call, read by FindChopper.
	/// </summary>
	List<Model.ChopperModel> choppers = new List<Model.ChopperModel>();


	/// <summary>
	/// Returns the progress object at once while placement continues in a coroutine.
	/// VerifyCollection runs first and throws before anything is placed. The progress total counts
	/// only non-decoration models.
	/// </summary>
	public IProgressive Initialize(FacilityCollection collection, bool isHome) {
		var progress = new CompoundProgress();
		facilities.Clear();
		// Clears shared plow-field grouping before any plow field is placed again.
		PlowFieldFacility.ClearGroup();
		VerifyCollection(collection);

		StartCoroutine(InitializeRoutine(collection, progress));

		// こいつは発注ボード表示の後に呼ぶ必要がある
		if (isHome) {
			// The polling coroutine waits three minutes before its first pass.
			StartPollingActionDecoration();
		}
		return progress;
	}


	/// <summary>
	/// Gathers every model whose MstFacility is null and throws one exception listing each one's id
	/// and mstId. For example, two bad models produce two bracketed entries joined by a comma and a
	/// newline.
	/// </summary>
	void VerifyCollection(FacilityCollection collection) {
		List<FacilityModel> invalidFacilities = new List<FacilityModel>();
		foreach (FacilityModel facility in collection) {
			if (facility.MstFacility != null) { continue; }
			invalidFacilities.Add(facility);
		}
		if (invalidFacilities.Count > 0)
		{
			var messages = invalidFacilities.Select(f => $"[id: {f.id}, mstId: {f.mstFacilityId}]").ToArray();
			throw new Exception("存在しないMstFacilityIdがFacilityModelに含まれてます." + "\n" + string.Join(", \n", messages));
		}
	}


	/// <summary>
	/// With 10 models of which 3 are decorations, shouldArrange is 7 and deco is 3. The routine
	/// waits only until arranged reaches 7; decorations finish on their own. The interval log is
	/// closed when the third decoration loads.
	/// </summary>
	IEnumerator InitializeRoutine(FacilityCollection collection, CompoundProgress progress) {

		IntervalLogger.Instance.Begin("FacilityManager/InitializeRoutine");

		List<FacilityModel> workFacilities = collection.FindAll(m => { return m.MstFacility.IsDecoration == false; });

		int shouldArrange = workFacilities.Count;
		int deco = collection.FindAll(m => m.MstFacility.IsDecoration == true).Count;
		int arranged = 0;
		int arrangedDeco = 0;
		progress.AddToTotal(shouldArrange, workFacilities.Select(f => f.MstFacility.Name));
		// FacilityModelコレクション全部配置する.

		foreach (FacilityModel model in collection)
		{
			// コレクションに入れておく
			facilityCollection.Add(model);

			// uv方向の再設定
			FacilityManager.OverrideUVDirection uvd = overrideUVDirection.Find(f => f.category == model.MstFacility.Category);
			if (uvd != null)
			{
				// Overwrites the model's saved U, V and direction before the world position is
				// worked out, so the override decides where the facility stands.
				model.SetTransform(uvd.uv.u, uvd.uv.v, uvd.direction);
			}


			Vector3 position = FarmRoot.Territory.Tiles.UVToWorld(new GridUV(model.U, model.V));

			// ショップ用のモック施設を配置する.
			FacilityShopMockup mockup = InstantiateMockup(position, model);
			// １度置かないと画面外になってしまって初期化に失敗することがある.
			PutToField(mockup);
			// Swaps the mockup for the loaded facility: the mockup leaves both the list and
			// FarmRoot and is destroyed, then the real facility is put in its place. Each callback
			// captures the model of its own iteration, because C# foreach gives each pass a fresh
			// variable.
			mockup.onLoaded = (FacilityShopMockup m, FacilityBase f) => {
				facilities.Remove(m);
				SingletonBehaviour<FarmRoot>.Instance.Remove(m);

				Destroy(m.gameObject);

				PutToField(f);
				if (f.MstData.IsDecoration == true)
				{
					// 装飾施設の場合はFacilityModelに従って状態を復元する.
					// レイアウト編集のために保存された装飾施設であるかどうかでactivatedの復元を変える
					var switchLayout = IngameController.Layout != null && IngameController.Layout.EditTarget != null;
					f.Restore(switchLayout);

					arrangedDeco++;

					if (arrangedDeco == deco)
					{
						IntervalLogger.Instance.End("FacilityManager/InitializeRoutine");
					}
				}
				else
				{
					// Only non-decorations move the counter that the wait loop and progress watch.
					arranged++;
					progress.Increment(model.MstFacility.Name);
				}
			};
			mockup.LoadForInitialize(true);
		}
		// 再構築完了していないといけない

		while (shouldArrange != arranged) { yield return null; }

		CheckBuildEndedFacilities();
	}


	/// <summary>
	/// For each construction facility whose build has ended but which has not yet been announced,
	/// queues a completion message and sets ShowedBuildComplete, so later calls skip it.
	/// </summary>
	void CheckBuildEndedFacilities() {
		var constructions = FindAll<ConstructionFacility>();
		foreach (ConstructionFacility construction in constructions) {
			// 建設完了かどうか
			if (construction.Model.IsBuildEnded == false) { continue; }
			// 通知済みかどうか
			if (construction.Model.ShowedBuildComplete == true) { continue; }

			var message = construction.GetCompletionMessage();
			SingletonBehaviour<SimpleMessageNotifier>.Instance.Add(message, SimpleMessage.Pattern.Default);
			construction.Model.ShowedBuildComplete = true;
		}
	}


	/// <summary>
	/// 保育所を置かないと失敗するので、初期化の最後（配置完了後）に呼ぶ.
	/// </summary>
	/// <param name="students"></param>
	public void InitializeNursery(List<NurseryFacilityStudentModel> students, TutorLesson tutorLesson) {
		// Nursery is a live Find on the field list and is null if no nursery has been placed.
		Nursery.Initialize(students, tutorLesson);
	}


	void StartPollingActionDecoration() {
		// Started by name so that StopCoroutine with the same string can stop it. The name must
		// match in both places.
		StartCoroutine("PollingAcitonDecorationRoutine");
	}


	void StopPollingActionDecoration() {
		StopCoroutine("PollingAcitonDecorationRoutine");
	}


	IEnumerator PollingAcitonDecorationRoutine() {
		// アバターを利用した装飾
		// フィールドに配置されている動いていない装飾を取り出して、
		// その中からランダムでアバターを更新する.

		while (true) {
			// Every 180 seconds, one playable, placed action decoration is picked at random and
			// given a free avatar. An empty set simply waits for the next pass.
			yield return new WaitForSeconds(60f * 3);

			var facilites = FindAll<ActionDecorationFacility>(f => f.IsPlayable == true && f.Model.IsUnseted == false);
			if (facilites.Count <= 0) { continue; }

			var deco = facilites.Sample();
			if (deco != null) {
				deco.AssignFreeAvatar();
			}
		}
	}


	/// <summary>
	/// Replaces the chopper list. Each chopper whose FacilityId matches a tree on the field makes
	/// that tree inactive and felled under the chopper's nickname. Choppers with no matching tree
	/// stay in the list for FindChopper. The local `facilities` hides the field.
	/// </summary>
	public void InitializeChoppers(List<Model.ChopperModel> models) {
		var facilities = FindAll<TreeFacility>();
		choppers.Clear();
		choppers.AddRange(models);
		for (var i = 0; i < choppers.Count; i++) {
			var facility = facilities.Find(t => t.Model.id == choppers[i].FacilityId);
			if (facility != null) {
				facility.Model.activated = false;
				facility.ChangeFelledTree(choppers[i].ChopperNickname);
			}
		}
	}


	/// <summary>
	/// Fetches choppers asynchronously; AddTo ties the subscription to this component's lifetime.
	/// </summary>
	public void UpdateChoppers() {
		Model.ChopperModel.All()
		.Done(choppers => {
			InitializeChoppers(choppers);
		})
		.AddTo(this);
	}


	public Model.ChopperModel FindChopper(int facilityId) {
		return choppers.Find(c => c.FacilityId == facilityId);
	}


	/// <summary>
	/// Enters layout editing. Field facilities that are layout constructions are removed. Saved
	/// positions whose facilityId is on the field become moves, field facilities still in stock
	/// become removals, and the remaining positions become dummy models to create.
	/// </summary>
	public Promise<UniRx.Unit> SwitchLayoutEdit(Model.LayoutModel layout) {

		// 発注ボードで表示している品物を止める.
		StopPollingActionDecoration();

		// 保存されている施設達を
		var stocks = layout.CopiedPositions;

		// 編集対象でない施設を取り除いて、
		var removeFacilities = facilities.Where(f => IsLayoutConstruction(f.Model)).ToList();
		// The list is copied first because LayoutRemove takes each facility out of `facilities`.
		removeFacilities.ForEach(f => { LayoutRemove(f); });

		// 編集対象の施設、
		Dictionary<FacilityBase, LayoutPosition> targetFacilites
			= stocks
			.Where(p => facilities.Exists(f => f.Model.Id == p.facilityId))
			.ToDictionary(p => facilities.Find(f => f.Model.Id == p.facilityId));
		// 在庫の施設、編集対象外の施設に分割する.
		var stockFacilites = facilities.Where(f => layout.ContainsInStocks(f.Model.Id)).ToList();
		List<LayoutPosition> createEditTargetFacilities = stocks.Except(targetFacilites.Values).ToList();

		var moveFacilityInfos = targetFacilites.Select(kv => new LayoutMoveInfo(kv.Key, new GridUV(kv.Value.u, kv.Value.v), kv.Value.direction)).ToList();
		var removeFacilityInfos = stockFacilites;
		var createFacilityInfos = createEditTargetFacilities.Select(
			p => new LayoutCreateInfo(FacilityModel.CreateDummyModel(Model.MstFacility.FindByID(p.mstFacilityId), p.facilityId, p.u, p.v, p.direction))
		).ToList();

		var deferred = new Deferred<UniRx.Unit>();
		// Passing true marks this as an edit switch. Polling is not restarted here, unlike in
		// SwitchUserData.
		StartCoroutine(SwitchLayoutRoutine(deferred, moveFacilityInfos, removeFacilityInfos, createFacilityInfos, true));
		return deferred;
	}


	/// <summary>
	/// Rebuilds the field from user data. Existing facilities are matched by Id. Unsaved new ones
	/// are matched one to one by master id, first found first. For example, two unmatched models of
	/// master 5 and one new field facility of master 5 give one move and one create.
	/// </summary>
	public Promise<UniRx.Unit> SwitchUserData(UserModel user) {
		// 動きで変わらない施設の向きを上書き
		foreach (var facility in user.Facilities) {
			// Immovable facilities keep their category override however the data lays them out.
			if (facility.MstFacility.Movable == false) {
				var fm = overrideUVDirection.Find(f => f.category == facility.MstFacility.Category);
				if (fm == null) continue;
				facility.SetTransform(fm.uv.u, fm.uv.v, fm.direction);
			}
		}

		// 非アクティブな施設の削除
		List<FacilityModel> nonActivated = user.Facilities.Where(m => IsLayoutConstruction(m)).ToList();
		// Matches by mstFacilityId, so every field facility of a master type that has any
		// non-activated layout construction is removed.
		List<FacilityBase> removeFacilities = facilities.Where(f => nonActivated.Exists(m => m.mstFacilityId == f.Model.mstFacilityId)).ToList();
		removeFacilities.ForEach(f => { LayoutRemove(f); });

		// 購入UI上で配置したばかりの施設にはIDがない.
		List<FacilityModel> newFacilities = new List<FacilityModel>(user.Facilities);
		List<FacilityBase> newDesignFacilities = facilities.Where(f => f.Model.IsNew).ToList();
		List<FacilityBase> haveIdFacilities = facilities.Except(newDesignFacilities).ToList();

		var moveFacilities = newFacilities
			.Where(uf => haveIdFacilities.Exists(f => f.Model.Id == uf.Id))
			.ToDictionary(uf => haveIdFacilities.Find(f => f.Model.Id == uf.Id));
		// Drops the models already paired by Id so that only those without an Id match are left.
		newFacilities.RemoveAll(f => moveFacilities.Values.Contains(f));

		foreach (var uf in newFacilities)
		{
			var f = newDesignFacilities.Find(p => p.Model.mstFacilityId == uf.mstFacilityId);
			if (f == null) continue;

			moveFacilities.Add(f, uf);
			newDesignFacilities.Remove(f);
		}

		// 移動対象になっている施設はリストから除去
		removeFacilities = facilities.Except(moveFacilities.Keys).ToList();
		// Every user model without a field partner is created fresh.
		List<FacilityModel> createFacilities = user.Facilities.Except(moveFacilities.Values).ToList();

		// 施設の移動処理
		var moveFacilityInfos = moveFacilities
			.Select(kv => new LayoutMoveInfo(kv.Key, new GridUV(kv.Value.U, kv.Value.V), kv.Value.direction))
			.ToList();
		var removeFacilityInfos = removeFacilities;
		var createFacilityInfos = createFacilities.Select(m => new LayoutCreateInfo(m)).ToList();

		var deferred = new Deferred<UniRx.Unit>();
		StartCoroutine(SwitchLayoutRoutine(deferred, moveFacilityInfos, removeFacilityInfos, createFacilityInfos, false));

		// Polling resumes only once the switch routine resolves.
		deferred.Done(_ => {StartPollingActionDecoration(); });

		return deferred;
	}


	/// <summary>
	/// Order matters: moves free cells before removals, and every remaining facility is restored
	/// before creates begin. Creates run 100 per frame; 250 creates take three frames (0–99,
	/// 100–199, 200–249). Resolve does not wait for the created mockups' onLoaded callbacks.
	/// </summary>
	IEnumerator SwitchLayoutRoutine(Deferred<UniRx.Unit> deferred, List<LayoutMoveInfo> moves, List<FacilityBase> removes, List<LayoutCreateInfo> creates,
		bool switchLayout) {

		foreach (LayoutMoveInfo move in moves) {
			LayoutMove(move.facility, move.position.uv, move.position.direction);
		}

		foreach (FacilityBase facility in removes) {
			LayoutRemove(facility);
		}

		foreach (FacilityBase f in facilities) {
			f.Restore(switchLayout);
		}


		// 一定数ごとに処理した結果を反映させるように.
		const int EveryCount = 100;
		int createCount = creates.Count;
		int CurrentIndex = 0;
		while (CurrentIndex < createCount)
		{

			int lastIndex = Mathf.Min(CurrentIndex + EveryCount, createCount);
			for (int index = CurrentIndex; index < lastIndex; index++)
			{
				LayoutCreateInfo create = creates[index];
				LayoutCreate(create.model, switchLayout);
            }

			CurrentIndex = lastIndex;
			yield return null;
		}

		deferred.Resolve(UniRx.Unit.Default);
	}


	/// <summary>
	/// True only for a non-null, non-activated model that is neither exploration nor an activated
	/// exception.
	/// </summary>
	bool IsLayoutConstruction(FacilityModel model) {
		if (model == null) return false;
		if (model.MstFacility.IsExploration == true) return false;
		if (model.MstFacility.IsActivatedException == true) return false;
		if (model.activated == true) return false;

		return true;
	}


	void LayoutMove(FacilityBase facility, GridUV uv, FacilityModel.Direction direction) {
		// MoveStart and MoveEnd bracket the change of position and facing. Put then registers the
		// facility again with FarmRoot without adding it to the list a second time.
		facility.MoveStart();
		facility.Position = FarmRoot.Territory.Tiles.TileCenter(uv);
		facility.Direction = direction;
		facility.MoveEnd();

		SingletonBehaviour<FarmRoot>.Instance.Put(facility);
	}


	void LayoutRemove(FacilityBase facility) {
		// The facility leaves the list and FarmRoot before its own Remove runs.
		RemoveFromField(facility);
		facility.Remove();
	}


	/// <summary>
	/// Same mockup swap as initial placement, without progress counting. During an edit switch,
	/// LoadForInitialize receives false.
	/// </summary>
	void LayoutCreate(FacilityModel model, bool switchLayout) {
		Vector3 position = FarmRoot.Territory.Tiles.UVToWorld(new GridUV(model.U, model.V));

		FacilityShopMockup mockup = InstantiateMockup(position, model);
		PutToField(mockup);
		mockup.onLoaded = (FacilityShopMockup m, FacilityBase f) => {
			facilities.Remove(m);
			SingletonBehaviour<FarmRoot>.Instance.Remove(m);
			Destroy(m.gameObject);

			PutToField(f);
			f.Restore(switchLayout);
		};

		mockup.LoadForInitialize(!switchLayout);
	}


	/// <summary>
	/// 撤去可能な施設と配置したい数.
	/// </summary>
	/// <param name="plowAndStockFarm"></param>
	/// <param name="manufacturer"></param>
	/// <param name="tree"></param>
	/// <param name="deco"></param>
	/// <returns></returns>
	public List<FacilityBase> CollectLayoutAllPutbackTargets(
		bool plowAndStockFarm, bool manufacturer, bool tree, bool deco
	) {
		// Manufacturers are whatever putback-able facilities remain once plow/stock farms, trees
		// and decorations are taken out. That is why those groups are computed when manufacturer
		// is set even if their own flags are off. A facility that is both a tree and a decoration
		// appears twice if both flags are set.
		var facilities = this.facilities.Where(f => f.IsPutbackable()).ToList();

		var putbackTargets = new List<FacilityBase>();
		List<FacilityBase> plowAndStockFarms = new List<FacilityBase>();
		List<FacilityBase> trees = new List<FacilityBase>();
		List<FacilityBase> decos = new List<FacilityBase>();
		if (plowAndStockFarm || manufacturer) {
			plowAndStockFarms = facilities.Where(f => f.MstData.IsPlowField || f.MstData.IsStockFarm).ToList();
		}
		if (tree || manufacturer) {
			trees = facilities.Where(f => f.MstData.IsTree).ToList();
		}
		if (deco || manufacturer) {
			decos = facilities.Where(f => f.MstData.IsDecoration).ToList();
		}

		if (plowAndStockFarm) {
			putbackTargets.AddRange(plowAndStockFarms);
		}
		if (tree) {
			putbackTargets.AddRange(trees);
		}
		if (deco) {
			putbackTargets.AddRange(decos);
		}
		if (manufacturer) {
			var allManufacturers = facilities.Except(plowAndStockFarms).Except(trees).Except(decos);
			putbackTargets.AddRange(allManufacturers);
		}

		return putbackTargets;
	}


	public void RestoreBelongs() {
		foreach (FacilityBase facility in facilities) {
			facility.Restore(false);
		}
	}


	public void BeforeSceneMove() {
		StopPollingActionDecoration();
	}


	public void ChangeFacility(FacilityBase facility) {

		// Builds a replacement from the same model at the same spot. When both are rank-up
		// facilities, rank state is carried over. Because newFacility.Model is that same model,
		// the remove-then-add pair registers it again with the user data.
		InstantiateFacility(facility.Position, facility.Model, (newFacility) => {
			if (facility is RankUpFacilityBase && newFacility is RankUpFacilityBase) {
				var rank = facility as RankUpFacilityBase;
				var rankNewFacility = newFacility as RankUpFacilityBase;
				rankNewFacility.SwitchFacility(rank);
			}
			newFacility.Restore(false);
			Instantiate(SharedPrefab.Find("EffectBokan"), facility.Position, Quaternion.identity);

			RemoveFromCollection(facility.Model);
			RemoveFromField(facility);
			PutToField(newFacility);
			AddToCollection(newFacility.Model);
			facility.Remove();
		});
	}


	/// <summary>
	/// Filters by type, then fetches the T component from each match's GameObject. A null pred
	/// keeps every match.
	/// </summary>
	public List<T> FindAll<T>(Predicate<T> pred = null) where T : FacilityBase {
		List<FacilityBase> all = FindAll((f) => f is T);
		List<T> framed = new List<T>();

		foreach (FacilityBase b in all) {
			T out_T = b.GetComponent<T>();
			if (out_T == null) { continue; }
			if (pred != null && pred(out_T) == false) { continue; }
			framed.Add(out_T);
		}
		return framed;
	}


	// ショップ表示を想定して位置と作りたい施設を指定します.
	FacilityShopMockup InstantiateMockup(Vector3 position, FacilityModel model) {
		FacilityShopMockup fsm = null;

		Prefab prefab = null;
		int size_u = model.MstFacility.SizeU;
		int size_v = model.MstFacility.SizeV;

		if (size_u == 4 && size_v == 4) {
			prefab = shopMock4x4;
		} else if (size_u == 3 && size_v == 3) {
			prefab = shopMock3x3;
		} else if (size_u == 3 && size_v == 2) {
			prefab = shopMock3x2;
		} else if (size_u == 3 && size_v == 1) {
			prefab = shopMock3x1;
		} else if (size_u == 2 && size_v == 3) {
			prefab = shopMock2x3;
		} else if (size_u == 2 && size_v == 2) {
			prefab = shopMock2x2;
		} else if (size_u == 2 && size_v == 1) {
			prefab = shopMock2x1;
		} else if (size_u == 1 && size_v == 3) {
			prefab = shopMock1x3;
		} else if (size_u == 1 && size_v == 2) {
			prefab = shopMock1x2;
		} else {
			prefab = shopMock1x1;
		}

		// Model and position are set but the mockup is not put on the field; callers do that.
		fsm = GenerateFacility(prefab.gameObject) as FacilityShopMockup;
		fsm.Model = model;
		fsm.Position = position;
		return fsm;
	}


	public FacilityBase CreateShopMockUp(Vector3 position, FacilityModel model) {
		// 再建のモックを作って置く
		FacilityShopMockup mockUpFacility = InstantiateMockup(position, model);
		// Loads the mockup for the shop flow without putting it on the field.
		mockUpFacility.LoadForShopPurchase();
		return mockUpFacility;
	}


	/// <summary>
	/// Returns without doing anything if the callback is null, has no target (as with a static
	/// method), or its target is a destroyed Unity object, since Equals(null) is true for those.
	/// </summary>
	public void InstantiateFacility(Vector3 position, FacilityModel model, Action<FacilityBase> onSuccess, bool applyConstruction = false, bool create = false, bool hide = false) {
		if (onSuccess == null) {
			return;
		}

		if (onSuccess.Target == null) {
			return;
		}

		if (onSuccess.Target.Equals(null)) {
			return;
		}

		Model.MstFacility mst = model.MstFacility;

		// 起動中の施設は再建築にしない.
		if (model.activated == true) {
			applyConstruction = false;
		}

		// onCreate sets the model and position before the IsStandBy wait. hide disables the
		// collider and the object. create restores the facility before onSuccess.
		StartCoroutine(InstantiateFacilityRoutine(mst, applyConstruction, true,
			delegate (GameObject gameObj) {
				FacilityBase f = gameObj.GetComponent<FacilityBase>();
				f.Model = model;
				f.Position = position;
				if (hide) {
					gameObj.GetComponent<Collider2D>().SetEnabled(false);
					f.gameObject.SetActive(false);
				}
			},
			delegate (GameObject gameObj) {
				FacilityBase f = gameObj.GetComponent<FacilityBase>();
				if (create) {
					f.Restore(false);
				}

				onSuccess(f);
			}
		));
	}


	/// <summary>
	/// Builds a display copy: the FacilityBase and its collider are disabled, every child goes to
	/// the Ignore layer, and once standby is reached an NGUIFacility takes over and the
	/// FacilityBase component is destroyed.
	/// </summary>
	public void InstantiateUIFacility(Model.MstFacility mstFacility, Action<NGUIFacility> onSuccess) {
		if (onSuccess == null) {
			return;
		}

		if (onSuccess.Target.Equals(null)) {
			return;
		}

		StartCoroutine(InstantiateFacilityRoutine(mstFacility, false, false,
			delegate (GameObject gameObj) {
				FacilityBase f = gameObj.GetComponent<FacilityBase>();
				f.enabled = false;
				gameObj.GetComponent<Collider2D>().SetEnabled(false);
				int layer = LayerMask.NameToLayer(ignoreLayerName);
				Util.ScanTree(gameObj,
					delegate (GameObject g) {
						g.layer = layer;
					}
				);
			},
			delegate (GameObject gameObj) {
				NGUIFacility uiFacility = gameObj.AddComponent<NGUIFacility>();
				FacilityBase f = gameObj.GetComponent<FacilityBase>();
				uiFacility.Initialize(f, mstFacility);
				Destroy(f);

				onSuccess(uiFacility);
			}
		));
	}


	IEnumerator InstantiateFacilityRoutine(Model.MstFacility mstFacility, bool applyConstruction, bool applySwingTree,
		Action<GameObject> onCreate,
		Action<GameObject> onSuccess) {
		var prefab = default(GameObject);
		// The callback may fire at once (the construction branch) or after an asset load, so the
		// prefab is polled each frame.
		GetFacilityPrefab(mstFacility, applyConstruction, p => prefab = p);
		while (prefab == null) { yield return null; }

		// Decorations go through GenerateDecoFacility, which adds their behaviour component at
		// runtime.
		FacilityBase facilityBase = mstFacility.IsDecoration ? GenerateDecoFacility(prefab, applySwingTree) : GenerateFacility(prefab);

		// 未登録施設も含めて生成施設はすべてonCreateで処理を終わらせます.
		onCreate(facilityBase.gameObject);

		// Facilities report IsStandBy once ready, and callers receive them only after that.
		while (!facilityBase.IsStandBy()) { yield return null; }

		onSuccess(facilityBase.gameObject);
	}


	FacilityBase GenerateFacility(GameObject prefab) {
		GameObject facilityModel = Instantiate(prefab);
		FacilityBase facility = facilityModel.GetComponent<FacilityBase>();
		return facility;
	}


	FacilityBase GenerateDecoFacility(GameObject prefab, bool applySwingTree) {
		GameObject decofacilityModel = Instantiate(prefab);
		// 層設定を再度施設にあわせておく
		decofacilityModel.layer = LayerMask.NameToLayer("Facility");

		// 揺れる木の設定を有効/無効にする
		var properties = decofacilityModel.GetComponentsInChildren<SwingTreeProperty>();
		foreach (var prop in properties) {
			if (prop == null) { continue; }
			prop.enabled = applySwingTree;
		}

		var props = decofacilityModel.GetComponent<DecoFacilityProperty>();
		if (props != null) {
			// A decoration with an avatar animation path becomes an ActionDecorationFacility, the
			// type the polling routine picks from. Otherwise one with a connection becomes a
			// ConnectableFacility, and any other becomes a plain DecorationFacility.
			if (!string.IsNullOrEmpty(props.GetAvatarAnimationAssetPath())) {
				return decofacilityModel.AddComponent<ActionDecorationFacility>();
			} else if (props.connection != null) {
				return decofacilityModel.AddComponent<ConnectableFacility>();
			}
		}

		return decofacilityModel.AddComponent<DecorationFacility>();
	}


	void GetFacilityPrefab(Model.MstFacility mstFacility, bool applyConstruction, Action<GameObject> onSuccess) {
		if (applyConstruction == true && mstFacility.IsActivatedException == false) {
			// 施設の建設中バージョンを差し込む

			// NOTE: 代役建築物のカテゴリで建築物の叩く処理を変えています
			Prefab asset = null;
			switch (mstFacility.Category) {
				case Model.FacilityCategory.Workshop:
					asset = apparelBreak;
					break;

				case Model.FacilityCategory.Mine:
					asset = constructionPit;
					break;

				case Model.FacilityCategory.Mountain:
					asset = constructionMountain;
					break;

				case Model.FacilityCategory.Sea:
					asset = constructionSea;
					break;

				default:
					asset = construction3x3;
					break;
			}

			onSuccess(asset.gameObject);

			return;
		}

		// ランク施設の場合は, ランク値 - 1 を末尾につける
		var assetPath = mstFacility.AssetPath;
		if (mstFacility.IsRankFacility == true) {
			int rankLevel = IngameController.Instance.User.Rank.Level;
			var assetRootPath = GetRankFacilityAssetRootPath(rankLevel);
			var rankLevelIndex = Model.MstRank.CalcRankValue(rankLevel) - 1;
			// If CalcRankValue returns 3, an AssetPath of "Foo" becomes
			// "Prefabs/RankFacility/2/Foo_2".
			assetPath = $"{assetRootPath}/{assetPath}_{rankLevelIndex}";
		}

		AssetManager.Instance.Get<GameObject>(assetPath, (asset) => {
			// Unity reports a destroyed component as == null, so a load that finishes after
			// teardown is dropped.
			if (this == null || gameObject == null) { return; }

			// asset取得通知と同時に施設モデルを生成するように.
			if (asset != null) {
				onSuccess(asset);
			} else {
				Debug.LogError("[FacilityManager:GetFacilityPrefab] asset not found : " + assetPath);
			}
		});
	}

	string GetRankFacilityAssetRootPath(int rankLevel) {
		const string rankFacilityResourcesPath = "Prefabs/RankFacility";
		// Same zero-based rank index as the file-name suffix, so folder and file agree.
		var rankLevelIndex = Model.MstRank.CalcRankValue(rankLevel) - 1;
		return rankFacilityResourcesPath + "/" + rankLevelIndex;
	}


	public void InstantiateFacilitySlot(Vector3 position, Model.MstFacility mstFacility, Action<FacilitySlot> onSuccess) {
		// Reads the slot prefab from the loaded facility asset itself, creates an instance at the
		// position, and logs and skips the callback if the asset or slot is missing.
		AssetManager.Instance.Get<GameObject>(mstFacility.AssetPath, (asset) => {
			if (this == null || gameObject == null) { return; }

			if (asset == null) {
				Debug.LogError("[FacilityManager:InstantiateFacilitySlot] facility asset not found : " + mstFacility.AssetPath);
				return;
			}

			FacilitySlot slot = null;

			UtilityFacilityBase utility = asset.GetComponent<UtilityFacilityBase>();

			if (utility != null) {
				Prefab slotPrefab = utility.GetSlotPrefab();

				if (slotPrefab != null) {
					GameObject go = Instantiate(slotPrefab, position, Quaternion.identity) as GameObject;
					slot = go.GetComponent<FacilitySlot>();
				}
			}

			if (slot == null) {
				Debug.LogError("[FacilityManager:InstantiateFacilitySlot] failed slot gain : " + mstFacility.Name + " slot");
				return;
			}

			onSuccess(slot);
		});
	}


	/// <summary>
	/// Returns the first match on the field, or null. The properties below call this, so each
	/// access scans the list again.
	/// </summary>
	public T Find<T>() where T : FacilityBase {
		FacilityBase f = Find(fb => fb is T);
		return (f != null) ? f.GetComponent<T>() : null;
	}


	/// <summary>
	/// Adds without checking for duplicates; pair with RemoveFromField.
	/// </summary>
	public void PutToField(FacilityBase facility) {
		facilities.Add(facility);
		SingletonBehaviour<FarmRoot>.Instance.Put(facility);
	}


	public void RemoveFromField(FacilityBase facility) {
		facilities.Remove(facility);
		SingletonBehaviour<FarmRoot>.Instance.Remove(facility);
	}


	/// <summary>
	/// These four methods differ only in which Game.User method mirrors the change to the
	/// collection.
	/// </summary>
	public void AddToCollection(FacilityModel model) {
		facilityCollection.Add(model);
		Game.User.AddFacility(model);
	}


	public void RemoveFromCollection(FacilityModel model) {
		facilityCollection.Remove(model);
		Game.User.Facilities.Remove(model);
	}


	public void SetToCollection(FacilityModel model) {
		facilityCollection.Add(model);
		Game.User.SetFacility(model);
	}


	public void UnsetFromCollection(FacilityModel model) {
		facilityCollection.Remove(model);
		Game.User.UnsetFacility(model);
	}


	/// <summary>
	/// プレゼント施設と言うか、施設ストックの数を一括で増やす（減らすことも可能）
	/// </summary>
	/// <param name="mstFacilityId"></param>
	/// <param name="amount"></param>
	public void AddPresentDecoration(int mstFacilityId, int amount = 1) {
		Game.User.StoredFacilities.IncreaseAmount(mstFacilityId, amount);
	}

	/// <summary>
	/// Flattens the slots of every model in the category into one list.
	/// </summary>
	public List<FacilitySlotModel> CollectSlotModel(Model.FacilityCategory category) {
		var slots = new List<FacilitySlotModel>();

		foreach(var f in facilityCollection.FindAll(f => f.MstFacility.Category == category))
		{ 
			slots.AddRange(f.slots);
        }
        return slots;
	}


	public FacilityBase Find(Predicate<FacilityBase> pred) {
		return facilities.Find(pred);
	}


	public List<FacilityBase> FindAll(Predicate<FacilityBase> pred) {
		return facilities.FindAll(pred);
	}

	public FacilityModel FindModelById(int facilityId) {
		// Compares the lowercase id member.
		return facilityCollection.Find(m => m.id == facilityId);
	}

	public FacilityModel FindModelByMstFacilityId(int mstFacilityId) {
		return facilityCollection.Find(m => m.mstFacilityId == mstFacilityId);
	}


	/// <summary>
	/// Uses the facility's own grid size when given, otherwise the master size. For a 2x3
	/// footprint, fewer than 6 attributes (for example at the territory edge) fails, as does any
	/// cell that is not PLAIN.
	/// </summary>
	public static bool IsPutable(Model.MstFacility mstFacility, GridUV uv, FacilityBase facility = null) {
		GridUV size = facility != null ? facility.GetGridSize() : new GridUV(mstFacility.SizeU, mstFacility.SizeV);
		List<TerritoryAttribute> attributes = FarmRoot.Territory.GetAttributes(uv, size);

		if (attributes.Count != size.u * size.v) { return false; }

		foreach (TerritoryAttribute attribute in attributes) {
			if (attribute.GetTileType(facility) != TerritoryTileType.PLAIN) { return false; }
		}

		return true;
	}


	/// <summary>
	/// Like each property below, this is a fresh Find and is null when no such facility is on the
	/// field.
	/// </summary>
	public MyHouseFacility MyHouse {
		get { return this.Find<MyHouseFacility>(); }
	}


	// 配置物
	public MailboxFacility Mailbox {
		get { return this.Find<MailboxFacility>(); }
	}


	public NurseryFacility Nursery {
		get { return this.Find<NurseryFacility>(); }
	}


	public SchoolFacility School {
		get { return this.Find<SchoolFacility>(); }
	}


	public OrderBoardFacility OrderBoard {
		get { return this.Find<OrderBoardFacility>(); }
	}


	public KioskFacillity Kiosk {
		get { return this.Find<KioskFacillity>(); }
	}


	public HarborFacility Harbor {
		get { return this.Find<HarborFacility>(); }
	}


	public ShoppingCartFacility ShoppingCart {
		get { return this.Find<ShoppingCartFacility>(); }
	}
}

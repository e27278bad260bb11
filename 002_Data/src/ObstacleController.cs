/*
 * Spawns the farm's trees and stones from master data, skipping weed entries and obstacles already
 * recorded as removed. On the player's own farm it also manages weeds. Weeds with a stored
 * position are spawned at once; others get a countdown to their GrowAt time. Each finished
 * countdown starts a coroutine that waits for Active and for the weedCreateFlg gate, then picks a
 * due unplaced weed model, samples a plain tile outside the exclusion rectangle, spawns the weed
 * and reports it to the server. BulkRemoveWeeds removes weeds through the server, collects their
 * drops and removes the matching scene objects.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using UniRx;
using UniPromise;

/// <summary>
/// 木や石などの障害物関係を制御するコンポーネント
/// </summary>
public class ObstacleController : MonoBehaviour
{
	/// <summary>
	/// 除去した障害物のリスト
	/// </summary>
	private List<Model.RemovedObstacle> removedList;
	/// <summary>
	/// 障害物プール
	/// </summary>
	private SpawnPool pool = null;
	/// <summary>
	/// 雑草プレファビクローンの配置禁止位置範囲開始点
	/// </summary>
	[SerializeField]
	private GridUV weedExclusionRangeStart;
	/// <summary>
	/// 雑草プレファビクローンの配置禁止位置範囲の大きさ
	/// </summary>
	[SerializeField]
	private GridUV weedExclusionRangeSize;
	/// <summary>
	/// 雑草のモデル
	/// </summary>
	/// <value>The weeds.</value>
	public List<WeedModel> Weeds {
		// Null unless Initialize ran on the home farm, because weedModels is assigned only there.
		get { return weedModels; }
	}
	/// <summary>
	/// 雑草のモデルリスト
	/// </summary>
	private List<WeedModel> weedModels;
	/// <summary>
	/// 雑草を駆除してドロップした道具を格納しておく。
	/// </summary>
	private List<Model.MstObstacleDrop> weedDrops = new List<Model.MstObstacleDrop> ();
	/// <summary>
	/// Drops gathered by BulkRemoveWeeds accumulate here; nothing in this class clears them.
	/// </summary>
	public List<Model.MstObstacleDrop> WeedDrops {
		get { return weedDrops; }
	}
	/// <summary>
	/// 雑草生成のアクティブフラグ
	/// </summary>
	private bool weedActive = false;
	/// <summary>
	/// Write-only switch; WeedPositionSet idles each frame until it is set to true.
	/// </summary>
	public bool Active {
		set { weedActive = value; }
	}
	/// <summary>
	/// 雑草の配置のループ回数
	/// </summary>
	private int loopErr = 0;
	/// <summary>
	/// 雑草生成禁止フラグ
	/// </summary>
	private bool weedCreateFlg = true;

	private void Awake ()
	{
		// Both Initialize and CreateWeed spawn from this pool, so Awake must have run before them.
		pool = PoolManager.Pools ["ObstaclePool"];
	}

	/// <summary>
	/// 引数の全オブジェクトパターンの木を生成し
	/// それぞれを破壊済みでなければ配置する
	/// </summary>
	public void Initialize (List<Model.RemovedObstacle> removedObstacles, List<WeedModel> weeds)
	{
		//知合いの農場なら雑草のモデルを取らなくていい
		if (SceneContext.IsHome) {
			this.weedModels = weeds;
		}

		// The caller's list is kept by reference, so AddRemovedObstacleModel grows that same list.
		removedList = removedObstacles;

		foreach (var obs in Game.Mst.Obstacles) {
			//雑草は別で生成する
			if (obs.IsWeed) {
				continue;
			}

			//除去済みならスキップ
			if (removedList.Exists (o => o.MstObstacleId == obs.Id)) {
				// Matches on master id, so an obstacle removed earlier is not spawned again.
				continue;
			}

			var grid = new GridUV (obs.PosU, obs.PosV);

			var pos = FarmRoot.Territory.Tiles.UVToWorld (grid);

			string assetName = null;

			// Only the two tree categories and the stone category map to pool asset names. Any
			// other category leaves assetName null, which is logged below and spawns nothing.
			switch (obs.Category) {
			case Model.MstObstacle.Categories.BroadleafTree:
				assetName = "BroadleafTree";
				break;
			case Model.MstObstacle.Categories.ConiferousTree:
				assetName = "ConiferousTree";
				break;
			case Model.MstObstacle.Categories.Stone:
				assetName = "Stone";
				break;
			}

			if (assetName != null) {
				var instance = this.pool.Spawn (assetName, pos, Quaternion.identity).gameObject;
				var tileObj = instance.GetComponent<ObstacleObject> ();

				tileObj.Initialize (obs);
				// Put parents the obstacle under its category child and registers it with the
				// territory.
				SingletonBehaviour<FarmRoot>.Instance.Put (tileObj);
			} else {
				Debug.LogError ("asset not found");
			}

		}

		//雑草は自分の農場で初期化
		if (SceneContext.IsHome) {
			this.WeedsInitialize ();
		}
	}

	/// <summary>
	/// RemovedObstacleModelが追加された
	/// </summary>
	/// <param name="model">Model.</param>
	public void AddRemovedObstacleModel (Model.RemovedObstacle model)
	{
		removedList.Add (model);
	}

	#region Weed
	/// <summary>
	/// 雑草を配置する処理に使われる
	/// UV座標のランダム位置とランダム生成時間設定
	/// </summary>
	private void WeedsInitialize ()
	{
		foreach (var weed in weedModels) {
			// A weed with both U and V was placed before and is respawned without contacting the
			// server; one without a position waits for its grow time.
			if (weed.U.HasValue && weed.V.HasValue) {
				this.CreateWeed (weed, weed.U.Value, weed.V.Value, false);
			} else {
				this.GrowthMonitor (weed);
			}
		}
	}

	public void GrowthMonitor (WeedModel model)
	{
		var counter = new RemainingCounter ();
		var goal = GameTime.Parse (model.GrowAt);
		// The countdown runs from now to GrowAt and starts the placement coroutine when it
		// completes. The counter is kept on the model so WeedPositionSet can stop it when no tile
		// is free.
		counter.Initialize (GameTime.Now, goal);
		counter.OnCompleted = OnGrowTimeComplet;

		model.Counter = counter;//挙動が怪しいので回避用

		RemainingTimeExecuter.StartTimer (counter);
	}

	public void StopTimerCount (RemainingCounter counter)
	{
		RemainingTimeExecuter.StopTimer (counter);
	}
	/// <summary>
	/// 生育カウント終了
	/// </summary>
	private void OnGrowTimeComplet ()
	{
		// Every finished countdown starts its own run of WeedPositionSet; the runs take turns
		// through weedCreateFlg.
		base.StartCoroutine ("WeedPositionSet");
	}
	/// <summary>
	/// 雑草生成
	/// </summary>
	/// <param name="weed">Weed.</param>
	private void CreateWeed (WeedModel weed, int posU, int posV, bool sendServer = true)
	{
		var grid = new GridUV (posU, posV);

		var pos = FarmRoot.Territory.Tiles.UVToWorld (grid);
		TerritoryAttribute attr = FarmRoot.Territory.GetAttribute (grid.u, grid.v);

		// An unsuitable tile is only logged; the weed is still spawned at that position.
		if (attr == null || attr.GetTileType () != TerritoryTileType.PLAIN) {
			Debug.Log ("Territory Type Err");
		}

		var instance = this.pool.Spawn ("Weed", pos, Quaternion.identity).gameObject;
		// The id is zero-padded to at least three digits, so id 7 gives Weed(Clone)007;
		// BulkRemoveWeeds rebuilds this name to find the object.
		instance.name = string.Format ("Weed(Clone){0:D3}", weed.Id);
		var weedObj = instance.GetComponent<WeedObject> ();

		weedObj.Initialize (weed);
		SingletonBehaviour<FarmRoot>.Instance.Put (weedObj);

		// New placements record U and V on the model, send a one-weed Grow request and reopen the
		// gate. Respawns from Initialize skip all of that and leave the gate alone.
		if (sendServer) {
			weed.SetPosition (grid.u, grid.v);

			List<WeedModel> weedList = new List<WeedModel> ();
			weedList.Add (weed);
			WeedModel.Grow (weedList);//APIを叩かないと除去できない
			weedCreateFlg = true;
		}
	}

	/// <summary>
	/// 雑草生成配置発生回数ループ
	/// </summary>
	/// <returns>The position set.</returns>
	private IEnumerator WeedPositionSet ()
	{
		while (!weedActive) {
			yield return null;
		}

		while (!weedCreateFlg) {
			yield return null;
		}

		// Closing the gate makes any other run that started meanwhile wait until this one places a
		// weed or gives up.
		weedCreateFlg = false;
		loopErr = 0;
		WeedModel weedmodel = null;
		// The search retries every 0.5 seconds for a model that is due and unplaced. loopErr is
		// reset for each run, and after 100 tries the run gives up and reopens the gate.
		while (weedmodel == null) {
			// A model is due when the current game time has reached GrowAt and it has no position
			// yet; the first such model in list order is taken. Each pass waits 0.5 seconds even
			// after a match, so the 100-try limit comes to roughly 50 seconds.
			weedmodel = weedModels.Find (
				model => GameTime.Now >= GameTime.Parse (model.GrowAt) && model.U == null && model.V == null
			);
		
			if (loopErr >= 100) {
				Debug.LogWarning ("weed model null err");
				weedCreateFlg = true;
				yield break;
			}

			loopErr++;

			yield return new WaitForSeconds (0.5f);

		}

		GridUV startUV = new GridUV (0, 0);
		//UV座標の終点はタイルの最大値、雑草は太さ*2の範囲もあるため障害物生成とは範囲が異なる
		GridUV endUV = new GridUV (FarmRoot.Territory.Tiles.UCount, FarmRoot.Territory.Tiles.VCount);
		// Samples across the whole tile range, filtered by CheckAttributeType; a negative u or v
		// is treated as no usable tile.
		GridUV uvPosition = FarmRoot.Territory.SamplingUV (startUV, endUV, CheckAttributeType);

		if (uvPosition.u >= 0 && uvPosition.v >= 0) {
			this.CreateWeed (weedmodel, uvPosition.u, uvPosition.v);//1個ずつでは駆除したときに生成時間が0;
		} else {
			// With no free tile, the model's countdown is stopped and the gate reopened. The model
			// keeps no position, so a later run can still pick it.
			StopTimerCount (weedmodel.Counter);
			weedCreateFlg = true;
			Debug.Log ("weed model Not UV Positon");
			yield break;
		}
	}
	/// <summary>
	/// 属性をチェックして雑草が配置できない領域なら除外
	/// </summary>
	/// <returns><c>true</c>, if attribute type was checked, <c>false</c> otherwise.</returns>
	/// <param name="attr">Attribute.</param>
	private bool CheckAttributeType (TerritoryAttribute attr)
	{
		//Zが盛り上がってる領域と障害物生成禁止位置に雑草生成しないようにする
		if ((attr.GetTileType () != TerritoryTileType.PLAIN)) {
			return false;
		}
		var start = weedExclusionRangeStart;
		// Both ends of the exclusion rectangle are inclusive, so a tile lying exactly on the end
		// corner is also refused.
		var end = weedExclusionRangeStart + weedExclusionRangeSize;
		var pos = attr.point;

		if ((start.u <= pos.u && pos.u <= end.u) && (start.v <= pos.v && pos.v <= end.v)) {
			return false;
		}

		//適正値の場合
		return true;
	}

	public void RenewalWeedModels (WeedModel beforeModel, WeedModel afterModel)
	{
		// The new model is appended at the end of the list; if beforeModel is not in it, Remove
		// does nothing and afterModel is still added.
		this.weedModels.Remove (beforeModel);
		this.weedModels.Add (afterModel);
	}
	#endregion

	#region Error
	public Promise<Unit> BulkRemoveWeeds (List<int> disturbWeedIds)
	{
		// The server call runs under a transparent UI lock. On success, each id is looked up as a
		// scene object by its generated name, and ids without one are skipped. A conflict shows
		// its message in an OK window.
		return WeedModel.BulkRemove (disturbWeedIds)
			.WithLock (UIManager.LockType.Transparent)
			.Done (weeds => {

			List<WeedObject> removeWeedObjs = new List<WeedObject> ();

			//アイテム獲得回収のため、先にWeedObjectを集める
			foreach (var weedId in disturbWeedIds) {
				var path = string.Format ("/FarmRoot/Obstacles/Weed(Clone){0:D3}", weedId);
				//Errが出てるがUniPromiseでは停止してしまう
				if (GameObject.Find (path) == null) {//WeedObjectをUnityから検索するしか方法がなさそうだ。
					continue;
				}
				var removeInstance = GameObject.Find (path).GetComponent<WeedObject> ();
				removeWeedObjs.Add (removeInstance);
			}

			foreach (var weedObject in removeWeedObjs) {
				// Drops are recorded before each object is removed.
				var mstObstacleDrop = weedObject.WeedModel.MstObstacleDrop;

				if (mstObstacleDrop != null) {
					weedDrops.Add (mstObstacleDrop);
				}

				// Pairs the scene weed with the server's returned model by id; Find gives null
				// when the result has no matching id.
				var removeModel = weeds.Find (match => match.Id == weedObject.WeedModel.Id);
				weedObject.RemoveWithoutEffect (removeModel);//APIはポーリングで呼んでいるため直接ここで呼ばない
			}
		}).AsUnit ()
			.Conflict (msg => ConfirmWindow.GenerateOK (msg))
			.AddTo (this);
	}
	#endregion
}

/*
 * Holds the unlocked-land models and spawns one UntappedLandBlock for each master land not yet
 * unlocked, at its start cell offset by baseGrid. It answers whether a land may be unlocked,
 * records an unlock locally, removes the block and deducts required items, and sends the request
 * either plainly or paying crystals. TapOkFlg is shared with the blocks to stop taps during an
 * unlock animation, and loaded prefabs are cached only for the length of Initialize.
 */
using System;
using System.Collections.Generic;
using Model;
using UnityEngine;

public class UntappedLandController : MonoBehaviour {

	/** どこから出現させるかの左下起点 */
	[SerializeField] GridUV baseGrid;

	/** 塗り済みの土地 */
	List<TappedLandModel> tappedLands;

    /** タップ制御 */
	bool tapOkFlg = true;

	/** プレハブのキャッシュ */
	Dictionary<string, Prefab> prefabResources = new Dictionary<string, Prefab>();

    /** 「拡張可能ランク」取得 */
    public int ExtensionRequiredRankLevel {
        get { return Game.Mst.UntappedLandSetting.RequiredRankLevel; }
    }

	/** 出現させる左下起点取得 */
	public GridUV BaseGrid {
		get { return baseGrid; }
	}

	/** タップ制御 */
	public bool TapOkFlg {
		get { return tapOkFlg; }
		set { tapOkFlg = value; }
	}

	/** モデルの初期化 */
	public void Initialize(List<TappedLandModel> models) {
		tappedLands = models;

		foreach (var mst in Game.Mst.UntappedLands) {
			// Lands whose id already has a model are skipped, so only locked lands get blocks.
			if (tappedLands.Find((TappedLandModel model) => {
				return model.LandId == mst.Id;
			}) != null) {
				continue;
			}
			// Prefabs are loaded once per name and reused from the cache within this loop.
			var landObject = Instantiate(TetriminoPrefab(mst.PrefabName), Vector3.zero, Quaternion.identity) as GameObject;

			// Same offset as UntappedLandBlock.GetUVList, so position and cells agree.
			landObject.transform.position = FarmRoot.Territory.Tiles.UVToWorld(mst.StartUv + baseGrid - GridUV.one);

			var untappedLandBlock = landObject.GetComponent<UntappedLandBlock>();
			untappedLandBlock.Initialize(mst);

			SingletonBehaviour<FarmRoot>.Instance.Put(untappedLandBlock);
		}
        
        // プレハブキャッシュクリア
        prefabResources.Clear();
	}

	/** タップしたかどうかの判定メソッド */
	public bool IsTapped(MstUntappedLand targetLand) {
		// Initial lands are always unlockable; others need an adjoining id already unlocked, e.g.
		// AdjoinIds 3 and 5 with land 5 unlocked returns true.
		if (targetLand.Initial) {
			return true;
		}
		foreach (var landId in targetLand.AdjoinIds) {
			if (tappedLands.Exists((TappedLandModel t) => t.LandId == landId)) {
				return true;
			}
		}
		return false;
	}

	/** タップ処理 */
	public void Tapped(UntappedLandBlock targetLand) {
		// タップしたときなのでレスポンスを待たずに先に画面に反映しておくことにしよう
		TappedLandModel.Create(targetLand.MstUntappedLand.Id);

		UpdateTappedLand(targetLand);
	}

	/** クリスタルを使ったタップ処理 */
	public void TappedWithUseCrystal(UntappedLandBlock targetLand, 
		int needCrystal, 
		Action<int, Vector3> applyMethod){
		// The crystal change is applied only when the request completes, while the land is updated
		// locally at once.
		TappedLandModel.CreateByCrystal(targetLand.MstUntappedLand.Id).Done((m) => {
			// 数字の変更はwindow側で表示しています
			applyMethod.Invoke(needCrystal, Vector3.zero);
		});

		UpdateTappedLand(targetLand);
	}

	void UpdateTappedLand(UntappedLandBlock targetLand) {
		// インゲームからは消す
		SingletonBehaviour<FarmRoot>.Instance.Remove(targetLand);

		// Added locally so IsTapped sees the new land right away.
		tappedLands.Add(new TappedLandModel(new Data.TappedLand() {landId = targetLand.MstUntappedLand.Id}));

		// アイテム消費
		Game.Mst.UntappedLandSetting.RequiredItems.ForEach((MstUntappedLandSetting.RequiredItem ingredient) => {
			ItemModel targetItem = Game.User.Items.FindByMstID(ingredient.MstItemId);
			// The deduction is clamped to the held amount: needing 5 with 3 held takes 3, and a
			// negative requirement takes 0.
			targetItem.DecreaseAmount(Mathf.Clamp(targetLand.MstUntappedLand.ExpansionIngredientAmount(ingredient.Amount), 0, targetItem.amount));
		});
	}

	/// <summary>
	/// Maps the eight sample names to their prefabs; any other name falls back to Untapped00.
	/// </summary>
	Prefab TetriminoPrefab(string prefabSampleName) {
		string prefabName;
		switch (prefabSampleName) {
			case "UntappedSample00": prefabName = "Untapped00"; break;
			case "UntappedSample01": prefabName = "Untapped01"; break;
			case "UntappedSample02": prefabName = "Untapped02"; break;
			case "UntappedSample03": prefabName = "Untapped03"; break;
			case "UntappedSample04": prefabName = "Untapped04"; break;
			case "UntappedSample05": prefabName = "Untapped05"; break;
			case "UntappedSample06": prefabName = "Untapped06"; break;
			case "UntappedSample07": prefabName = "Untapped07"; break;
			default: prefabName = "Untapped00"; break;
		}
		if (prefabResources.ContainsKey(prefabName)) {
			return prefabResources[prefabName];
		}
		var resourcePath = string.Format("Prefabs/UntappedLand/{0}", prefabName);

		var prefab = Resources.Load(resourcePath) as GameObject;
		// A missing resource returns null and is not cached.
		if(prefab == null) {
			return null;
		}
		var cachedPrefab = new Prefab(prefab);
		prefabResources.Add(prefabName, cachedPrefab);
		return cachedPrefab;
	}

}

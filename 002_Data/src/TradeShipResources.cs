/*
 * Caches one prefab for the player's ship, keyed by grade, and one for another ship, keyed by
 * asset path. It loads from Resources only when the key changes. Before a cached prefab is
 * replaced, the MapShipDrawer on the old prefab's object is disposed. Instance creates the single
 * shared cache on first use.
 */
using UnityEngine;

/// <summary>
/// 交易船のGameObjectを管理するクラス。
/// </summary>
public class TradeShipResources {
	private static string MyShipAssetRootPath = "Prefabs/TradeShip/";
	public const string RepairShipAssetPath = "Prefabs/TradeShip/RepairShip";

	private Prefab myShip;
	private Prefab otherShip; //海賊

	private int gradeRank;
	private string otherShipAssetPath;

	#region Singleton
	private static TradeShipResources instance;
	public static TradeShipResources Instance {
		get {
			if (instance == null) {
				instance = new TradeShipResources();
			}
			return instance;
		}
	}
	#endregion

	public Prefab GetMyShipWithGrade(int tradeShipGrade) {
		// Asking for the same grade again returns the cached prefab without loading.
		if (this.gradeRank == tradeShipGrade) {
			return this.myShip;
		}
		this.gradeRank = tradeShipGrade;
		return this._GetMyShipWithGrade(tradeShipGrade);
	}

	private Prefab _GetMyShipWithGrade(int tradeShipGrade) {
		if (this.myShip != null) {
			MapShipDrawer drawer = this.myShip.gameObject.GetComponent<MapShipDrawer>();
			drawer.Dispose();
		}

		// The grade is padded to two digits, so grade 3 loads "Prefabs/TradeShip/TradeShip03" and
		// grade 12 loads "Prefabs/TradeShip/TradeShip12".
		string path = MyShipAssetRootPath + "TradeShip" + (tradeShipGrade).ToString("00");
		var prefab = Resources.Load<GameObject>(path);
		this.myShip = new Prefab(prefab);

		return this.myShip;
	}

	public Prefab GetOhterShip(string otherShipAssetPath) {
		// A cache hit requires an exactly equal path string.
		if (this.otherShipAssetPath == otherShipAssetPath) {
			return this.otherShip;
		}
		this.otherShipAssetPath = otherShipAssetPath;
		if (this.otherShip != null) {
			MapShipDrawer drawer = this.otherShip.gameObject.GetComponent<MapShipDrawer>();
			drawer.Dispose();
		}

		var prefab = Resources.Load<GameObject>(otherShipAssetPath);
		this.otherShip = new Prefab(prefab);

		return this.otherShip;
	}
}

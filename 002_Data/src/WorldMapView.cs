/*
 * Manages the trade world map's on-screen objects. It loads the map asset, then uses the curves
 * and city anchors found on it to create route paths, city icons, labels, ship icons and typhoons
 * on demand. Each Put or Show method looks for an existing object first and creates one only when
 * none exists, so repeated calls return the same instance. Ships and typhoons are keyed by a
 * string tag and can be removed by tag, while cities, labels and routes are kept in lists with no
 * removal here. Anything that reads mapProperty needs Initialize's asset load to have finished.
 */
using UnityEngine;
using System.Collections.Generic;
using UniRx;

/// <summary>
/// 交易：地図画面
/// 既存のView.UIは使用せず、SceneとView.UIを共有する形とする。
/// 都市Viewの管理とSceneに渡すための値計算を行う。
/// </summary>
public class WorldMapView : BaseUI
{
	[SerializeField] private Prefab routeDotPrefab;
	[SerializeField] private Prefab cityIconPrefab;
	[SerializeField] private Prefab shipIconPrefab;
	[SerializeField] private Prefab typhoonPrefab;
	[SerializeField] private Prefab labelPrefab;
	[SerializeField] private Transform mapRoot;
	[SerializeField] private Transform cityRoot;
	[SerializeField] private Transform shipRoot;
	[SerializeField] private Transform typhoonRoot;
	[SerializeField] private Transform labelRoot;
	/// <summary>
	/// Set when the async load in Initialize completes; null until then.
	/// </summary>
	private WorldMapProperty mapProperty;
	private List<MapCityIcon> cityIcons = new List<MapCityIcon>();
	private List<MapLabel> labels = new List<MapLabel>();
	private List<WorldMapRoutePath> routePathes = new List<WorldMapRoutePath>();
	private Dictionary<string,MapShipIcon> shipIcons = new Dictionary<string, MapShipIcon>();
	/// <summary>
	/// 台風は海上を移動する「位置基準点」として作る。
	/// 画像の実体は「位置基準点」の子オブジェクトとして作る。
	/// </summary>
	private Dictionary<string,MapTyphoon> typhoons = new Dictionary<string, MapTyphoon>();

	public List<MapCityIcon> CityIcons {
		get {
			return this.cityIcons;
		}
	}

	public List<MapShipIcon> ShipIcons {
		get {
			// Returns a new list on each call, so changing it does not change the tracked ships.
			return new List<MapShipIcon>(this.shipIcons.Values);
		}
	}

	public void Initialize()
	{
		// Loading is asynchronous, and AddTo ties the subscription to this component; curve, route
		// and city lookups depend on the instantiated property.
		AssetPool.Load<GameObject>("Trade/WorldMap").Done(asset => {
			this.mapProperty = Util.InstantiateTo<WorldMapProperty>(mapRoot.gameObject,asset);
		}).AddTo(this);
	}
		
	private BezierCurve FindBezierCurve( Model.MstOceanRoute mstOceanRoute)
	{
		//Game.Session.MstOceanRouteで渡されたMstOceanRouteCurveIDで
		//WorldMapRootのBezierCurvePropertyにくっついてる
		//IDの一致するbazier曲線を探し、BezierCurveを返す。
		WorldMapCurveProperty mapCurve = this.mapProperty.Curves.Find(c => c.mstOceanRouteCurveId == mstOceanRoute.OceanRouteCurveId);
		// If no curve matches the route's curve ID, mapCurve is null and reading bezierCurve
		// throws a NullReferenceException.
		return mapCurve.bezierCurve;
	}
		
	//シーン側に渡すOceanRouteCurveを生成する
	public OceanRouteCurve GenerateOceanRouteCurve( Model.MstOceanRoute mstOceanRoute)
	{
		var bezierCurve = FindBezierCurve(mstOceanRoute);
		var route = new OceanRouteCurve(mstOceanRoute, bezierCurve);
		return route;
	}
		
	public WorldMapRoutePath ShowRoute(Model.MstOceanRoute mstOceanRoute)
	{
		//マップ上に表示している経路を探す
		var routePath = this.routePathes.Find(r=>r.MstOceanRoute.OceanRouteCurveId == mstOceanRoute.OceanRouteCurveId);
		//生成済みでなければ、生成をする
		if(routePath == null)
		{
			//経路の生成
			if(mstOceanRoute.IsAvailable)
			{
				//WorldMapRootのBezierCurvePropertyにくっついてる
				//IDの一致するbazier曲線を探す
				WorldMapCurveProperty mapCurve = this.mapProperty.Curves.Find(p=>p.mstOceanRouteCurveId == mstOceanRoute.OceanRouteCurveId);
				//CurvePropertyにはmstOceanRouteIdを
				//WorldMapRoutePathにはmstOceanRouteを渡さないと
				routePath = mapCurve.gameObject.AddComponent<WorldMapRoutePath>();
				// The path component is added to the curve's own GameObject, initialized with the
				// route, drawn with route dots, then remembered.
				routePath.Initialize(mstOceanRoute);
				routePath.ShowRoute(this.routeDotPrefab);
				this.routePathes.Add(routePath);
			}
		}
		// Returns null for a route that is neither shown yet nor available.
		return routePath;
	}

	//地図上に表示している都市アイテムを探す
	//見つからなければ新規生成をする。
	public MapCityIcon PutCityIcon(Model.MstCity mstCity)
	{
		var cityIcon = this.cityIcons.Find(c=>c.MstCity==mstCity);
		if(cityIcon == null)
		{
			//PropertyでMapに設置されているIconの座標を持っているので座標を取り出す
			WorldMapCityProperty mapCity = this.mapProperty.Cities.Find(c=>c.mstCityId == mstCity.Id);
			//生成
			cityIcon = this.cityIconPrefab.InstantiateTo<MapCityIcon>(this.cityRoot);
			//初期化
			cityIcon.Initialize(mstCity);
			//位置の調整
			cityIcon.Position = mapCity.transform.localPosition;
			this.cityIcons.Add(cityIcon);
		}
		return cityIcon;
	}

	//地図上に都市ラベルを表示する
	//見つからなければ新規生成する
	public MapLabel PutIconLabel(MapCityIcon icon,string labelText)
	{
		// One label per city icon: a second call with different text returns the existing label
		// unchanged.
		var label = this.labels.Find(l=>l.CityIcon==icon);
		if(label == null)
		{
			label = this.labelPrefab.InstantiateTo<MapLabel>(this.labelRoot);
			label.Initialize(icon,labelText);
			this.labels.Add(label);
		}
		return label;
	}

	/// <summary>
	/// 地図上に表示してるタグに対応する船アイコンを返す。
	/// 目視で該当するものがなければ新しく生成する。
	/// </summary>
	public MapShipIcon PutShipIcon(string tag)
	{
		//目視で探す
		if( !this.shipIcons.ContainsKey(tag) )
		{
			// A ship icon is created under shipRoot the first time a tag is seen.
			this.shipIcons.Add(tag, this.InstantiateMapShipIcon());
		}
		return this.shipIcons[tag];
	}

	//データによって存在しているべき船が、目視で見つからなかった場合に呼ばれる
	public void DeleteShipIcon(string tag)
	{
		if(this.shipIcons.ContainsKey(tag))
		{
			// Destroys the icon's GameObject and drops the tag; an unknown tag does nothing.
			Destroy(this.shipIcons[tag].gameObject);
			this.shipIcons.Remove(tag);
		}
	}

	/// <summary>
	/// 地図上に表示しているタグに対応する台風を返す。
	/// 目視で該当するものがなければ新しく生成する。
	/// </summary>
	public MapTyphoon PutTyphoon(string tag)
	{
		//目視で探す
		if(!this.typhoons.ContainsKey(tag))
		{
			// A typhoon is instantiated under typhoonRoot on the first use of a tag.
			this.typhoons.Add(tag, this.InstantiateMapTyphoon());
		}
		return this.typhoons[tag];
	}
	public void DeleteTyphoon(string tag)
	{
		if(this.typhoons.ContainsKey(tag))
		{
			// Destroys the typhoon's GameObject and drops the tag; an unknown tag does nothing.
			Destroy(this.typhoons[tag].gameObject);
			this.typhoons.Remove(tag);
		}
	}
		

	private MapShipIcon InstantiateMapShipIcon()
	{
		return this.shipIconPrefab.InstantiateTo<MapShipIcon>(this.shipRoot);
	}
	private MapTyphoon InstantiateMapTyphoon()
	{
		return this.typhoonPrefab.InstantiateTo<MapTyphoon>(this.typhoonRoot);
	}
}

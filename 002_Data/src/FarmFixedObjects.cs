/*
 * Holds the farm's fixed landmarks and set pieces: inspector-placed marker transforms exposed as
 * positions and grid coordinates, prefab placements for the roulette and extra objects, lazy
 * lookups of facilities under the farm root, and the parade group. PutRoulette and PutExtraObjects
 * instantiate through the FarmRoot cached in Awake, so they must run after Awake. Each placement
 * turns a serialized grid coordinate into a world position with UVToWorld, then hands the object
 * to FarmRoot.Put. The facility getters search FarmRoot's children and keep the first hit, while
 * ParadeGroup builds its three parade objects on demand through ObjectGroup.
 */
using System.Collections.Generic;
using UnityEngine;

public class FarmFixedObjects : MonoBehaviour
{
	[SerializeField] private Prefab roulettePrefab;
	[SerializeField] private GridUV rouletteUV;
	[SerializeField] private List<PrefabUV> extraObjects;
	[SerializeField] private ParadeGroup parade;

	[SerializeField] private Transform junction;
	[SerializeField] private Transform meetingPlace;
	[SerializeField] private Transform farmEntrance;
	[SerializeField] private Transform passedBridge;
	[SerializeField] private Transform frontOfChurch;
	[SerializeField] private Transform seaBridge;
	[SerializeField] private Transform schoolRoad;
	
	FarmRoot farmRoot;

	Balloon _balloon;
	Train _train;
	University _university;
	VideoRewardMushroom _mushroom;
	TradeShipHarbor _tradeShipHarbor;
	Station _station;


	void Awake()
	{
		farmRoot = SingletonBehaviour<FarmRoot>.Instance;
	}

	/// <summary>
	/// Passes the marker's localPosition, via the Junction property, through WorldToUV; every UV
	/// property below follows the same pattern for its own marker.
	/// </summary>
	public GridUV JunctionUV
	{
		get { return FarmRoot.Territory.Tiles.WorldToUV(Junction); }
	}

	public Vector3 Junction
	{
		get { return junction.localPosition; }
	}

	public GridUV MeetingPlaceUV
	{
		get { return FarmRoot.Territory.Tiles.WorldToUV(MeetingPlace); }
	}

	public Vector3 MeetingPlace
	{
		get { return meetingPlace.localPosition; }
	}

	public GridUV FarmEntranceUV
	{
		get { return FarmRoot.Territory.Tiles.WorldToUV(FarmEntrance); }
	}

	public Vector3 FarmEntrance
	{
		get { return farmEntrance.localPosition; }
	}

	public GridUV PassedBridgeUV
	{
		get { return FarmRoot.Territory.Tiles.WorldToUV(PassedBridge); }
	}

	public Vector3 PassedBridge
	{
		get { return passedBridge.localPosition; }
	}

	public GridUV FrontOfChurchUV
	{
		get { return FarmRoot.Territory.Tiles.WorldToUV(FrontOfChurch); }
	}

	public Vector3 FrontOfChurch
	{
		get { return frontOfChurch.localPosition; }
	}

	public GridUV SeaBridgeUV
	{
		get { return FarmRoot.Territory.Tiles.WorldToUV(SeaBridge); }
	}

	public Vector3 SeaBridge
	{
		get { return seaBridge.localPosition; }
	}

	public GridUV SchoolRoadUV
	{
		get { return FarmRoot.Territory.Tiles.WorldToUV(SchoolRoad); }
	}

	public Vector3 SchoolRoad
	{
		get { return schoolRoad.localPosition; }
	}

	public ParadeGroup Parade
	{
		get { return parade; }
	}

	public void PutRoulette()
	{
		// The position is set and Initialize is run before the roulette is handed to Put.
		var roulette = farmRoot.Instantiate<Roulette>(roulettePrefab);
		roulette.transform.position = FarmRoot.Territory.Tiles.UVToWorld(rouletteUV);
		roulette.Initialize();
		farmRoot.Put(roulette);
	}

	public void PutExtraObjects()
	{
		// Each entry pairs a prefab with a grid coordinate; an empty list places nothing.
		for(int i = 0; i < extraObjects.Count; i++)
		{
			var obj = farmRoot.Instantiate<TileObject>(extraObjects[i].prefab);
			obj.transform.position = FarmRoot.Territory.Tiles.UVToWorld(extraObjects[i].uv);
			farmRoot.Put(obj);
		}
	}

	public Balloon GetBalloon()
	{
		// A null result is not cached, so the child search repeats on every call until a Balloon
		// is found; the other getters and Mushroom behave the same way.
		if(_balloon == null)
			_balloon = farmRoot.GetComponentInChildren<Balloon>();
		return _balloon;
	}

	public Train GetTrain()
	{
		if(_train == null)
			_train = farmRoot.GetComponentInChildren<Train>();
		return _train;
	}

	public University GetUniversity()
	{
		if(_university == null)
			_university = farmRoot.GetComponentInChildren<University>();
		return _university;
	}

	public VideoRewardMushroom Mushroom
	{
		get 
		{
			if(_mushroom == null)
				_mushroom = farmRoot.GetComponentInChildren<VideoRewardMushroom>();
			return _mushroom;
		}
	}

	public TradeShipHarbor GetTradeShipHarbor()
	{
		if(_tradeShipHarbor == null)
			_tradeShipHarbor = farmRoot.GetComponentInChildren<TradeShipHarbor>();
		return _tradeShipHarbor;
	}

    public Station GetStation()
	{
		if(_station == null)
			_station = farmRoot.GetComponentInChildren<Station>();
		return _station;
	}

	/// <summary>
	/// Base for groups of tile objects created on demand; Instantiate goes through the FarmRoot
	/// singleton directly instead of the outer class's cached field, so it does not depend on Awake
	/// having run.
	/// </summary>
	public abstract class ObjectGroup
	{
		protected T Instantiate<T>(PrefabUV prefabUV) where T : TileObject
		{
			var obj = SingletonBehaviour<FarmRoot>.Instance.Instantiate<T>(prefabUV.prefab);
			obj.transform.position = FarmRoot.Territory.Tiles.UVToWorld(prefabUV.uv);
			SingletonBehaviour<FarmRoot>.Instance.Put(obj);
			return obj;
		}

		public abstract void Enable();
	}

	[System.Serializable]
	public class ParadeGroup : ObjectGroup
	{
		[SerializeField] private PrefabUV footStoolPrefab;
		[SerializeField] private PrefabUV rankingBoardPrefab;
		[SerializeField] private PrefabUV gatePrefab;

		public ParadeFootStool FootStool
		{
			get; private set;
		}

		public ParadeRankingBoard RankingBoard
		{
			get; private set;
		}

		public ParadeGate Gate
		{
			get; private set;
		}

		public override void Enable()
		{
			// Each part is created only while its property is still null, so repeated Enable calls
			// do not duplicate the foot stool, ranking board or gate.
			if(FootStool == null)
			{
				FootStool = Instantiate<ParadeFootStool>(footStoolPrefab);
			}
			if(RankingBoard == null)
			{
				RankingBoard = Instantiate<ParadeRankingBoard>(rankingBoardPrefab);
			}
			if(Gate == null)
			{
				Gate = Instantiate<ParadeGate>(gatePrefab);
			}
		}
	}
}

/*
 * Wraps a weed record and resolves its obstacle and drop master entries from Game.Mst once, at
 * construction. Remove, AlchemizeRemove and BulkRemove call WeedApi and wrap each returned record
 * in a new model rather than updating this one. Grow sends the given weeds and returns no data.
 */
using Data;
using UniLinq;
using System.Collections.Generic;
using UniRx;

public class WeedModel
{
	public WeedModel(Data.Weed data)
	{
		this.data = data;
		this.MstObstacleDrop = IModelListExtension.FetchById(Game.Mst.ObstacleDrops, data.mstObstacleDropId);
		this.MstObstacle = IModelListExtension.FetchById(Game.Mst.Obstacles, data.mstObstacleId);
	}

	public int Id {
		get {
			return data.id;
		}
	}
	public int? U {
		get {
			return data.posU;
		}
	}
	public int? V {
		get {
			return data.posV;
		}
	}
	public string GrowAt {
		get {
			return data.growAt;
		}
	}
	public Model.MstObstacle MstObstacle {
		get;
		private set;
	}
	public Model.MstObstacleDrop MstObstacleDrop {
		get;
		private set;
	}

	public RemainingCounter Counter = new RemainingCounter();

	/// <summary>
	/// Writes straight into the wrapped record, so U and V reflect the change at once.
	/// </summary>
	public void SetPosition(int u, int v) {
		data.posU = u; data.posV = v;
	}

	public UniPromise.Promise<WeedModel> Remove() {
		return Api.WeedApi.Remove(this).Select (d => new WeedModel (d));
	}

	public UniPromise.Promise<WeedModel> AlchemizeRemove () {
		return Api.WeedApi.AlchemizeRemove(this).Select(d => new WeedModel(d));
	}

	public static UniPromise.Promise<Unit> Grow(List<WeedModel> weeds) {
		return Api.WeedApi.Grow (weeds);
	}

	public static UniPromise.Promise<List<WeedModel>> BulkRemove(List<int> weedIds) {
		return Api.WeedApi.BulkRemove(weedIds).Select(l => l.Select(d => new WeedModel(d)).ToList());
	}

	private Data.Weed data;
}

/*
 * Wraps a removed-obstacle data record as a read-only model and turns ObstacleApi promise results
 * into such wrappers. All, Remove and AlchemizeRemove each call the API and map every returned
 * record through the constructor, so callers only ever see the model type and never the raw data.
 */
using Data;
using UniLinq;
using System.Collections.Generic;
using UniRx;

namespace Model
{
	public class RemovedObstacle
	{

		public RemovedObstacle(Data.RemovedObstacle data)
		{
			this.data = data;
		}

		public int MstObstacleId {
			get {
				return data.mstObstacleId;
			}
		}

		public int? MstObstacleDropId {
			get {
				return data.mstObstacleDropId;
			}
		}

		public static UniPromise.Promise<List<RemovedObstacle>> All() {
			return Api.ObstacleApi.Removeds ().Select (list => list.Select(d => new RemovedObstacle(d)).ToList());
		}

		public static UniPromise.Promise<RemovedObstacle> Remove(MstObstacle mst) {
			return Api.ObstacleApi.Remove (mst).Select (d => new RemovedObstacle(d));
		}

		public static UniPromise.Promise<RemovedObstacle> AlchemizeRemove(MstObstacle mst) {
			return Api.ObstacleApi.AlchemizeRemove(mst).Select(d => new RemovedObstacle(d));
		}

		private Data.RemovedObstacle data;
	}
}

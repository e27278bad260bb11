/*
 * Wraps the server record of a tapped land and exposes only its land id; Create and
 * CreateByCrystal ask TappedLandApi about one land and wrap the returned record.
 */
using Data;
using UniRx;

public class TappedLandModel
{
	public TappedLandModel(Data.TappedLand data)
	{
		this.data = data;
	}

	public int LandId {
		get {
			return data.landId;
		}
	}

	public static UniPromise.Promise<TappedLandModel> Create (int landId) {
		return Api.TappedLandApi.Create(landId).Select(d => new TappedLandModel(d));
	}

	public static UniPromise.Promise<TappedLandModel> CreateByCrystal (int landId) {
		return Api.TappedLandApi.CreateByCrystal(landId).Select(d => new TappedLandModel(d));
	}

	private Data.TappedLand data;
}

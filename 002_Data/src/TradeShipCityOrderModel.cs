using Data;
using Model;
using System;
using UniRx;

/// <summary>
/// 交易船の市オーダー用Model.
/// </summary>
public class TradeShipCityOrderModel
{
	private TradeShipCityOrder data;

	//--------------------------------- コンストラクタ
	public TradeShipCityOrderModel(TradeShipCityOrder data)
	{
		// Master info is rebuilt on every Update, so MstCityOrder always matches the data passed
		// last, including the first call from the constructor.
		Update(data);
	}

	//--------------------------------- プロパティ

	/// <summary>
	/// 依頼失敗時の賠償金.
	/// </summary>
	public int CompensationMoney { get { return data.compensationMoney; } }

	/// <summary>
	/// Master情報.
	/// </summary>
	public Model.MstCityOrder MstCityOrder { get; private set; }

	/// <summary>
	/// オーダーの期限が切れる時刻
	/// </summary>
	public GameTime EndAt { get { return data.endAt; } }

	/// <summary>
	/// あと何秒でオーダーの期限が切れるかタイマー
	/// </summary>
	public IObservable<int> EndingTimer {
		get {
			// Each read builds a new observable from the current EndAt, so a subscription made
			// before an Update keeps counting to the old deadline.
			return AlrezoObservable.EverySecondUntil(this.EndAt);
		}
	}

	/// <summary>
	/// 配達先の町
	/// </summary>
	public TradeShipCityModel ReceivedCity {
		// Returns null when the destination city is not in the ship's visited city list; matching
		// is by MstCity reference, not by id.
		get { return Game.User.TradeShip.Cities.Find(c => c.MstCity == this.MstCityOrder.ReceivedMstCity); }
	}

	//--------------------------------- メソッド

	/// <summary>
	/// 市のオーダー内容を更新
	/// </summary>
	public void Update(TradeShipCityOrder data)
	{
		this.data = data;
		this.MstCityOrder = new Model.MstCityOrder(data.mstCityOrder, Game.Mst.CityOrderSheets, Game.Mst.Cities);
	}
}

/*
 * Wraps one record of a change to a cargo container on a voyage event and exposes its fields
 * read-only. It can also turn the record into a product container model.
 */
using UniRx;
using Data;

/// <summary>
/// 交易船の積荷コンテナー変化分のModel.
/// </summary>
public class TradeShipProductContainerDiffModel : Model.IIdentifiedModel
{
	private Data.TradeShipProductContainerDiff data;

	public TradeShipProductContainerDiffModel(Data.TradeShipProductContainerDiff data)
	{
		this.data = data;
	}

	//--------------------------------- インターフェース

	public int Id { get { return this.data.id; } }

	public int TradeShipVoyageEventId { get { return this.data.tradeShipVoyageEventId; } }
	public int TradeShipProductContainerId { get { return this.data.tradeShipProductContainerId; } }

	public Model.MstCityProduct.Category Category { get { return this.data.category; } }
	public int ProductId { get { return this.data.productId; } }
	public int? ProductSubId { get { return this.data.productSubId; } }

	/// <summary>
	/// 新規生成されたプロダクトの疑似model
	/// </summary>
	public TradeShipProductContainerModel ConvertProductContainerModel {
		get {
			// Builds a new model on every access, taking the id from the diff record itself rather
			// than TradeShipProductContainerId.
			var product = new Data.TradeShipProductContainer();
			product.id = this.Id;
			product.category = this.Category;
			product.productId = this.ProductId;
			product.productSubId = this.ProductSubId;

			return new TradeShipProductContainerModel(product);
		}
	}
}

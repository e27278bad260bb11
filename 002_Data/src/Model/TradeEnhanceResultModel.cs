/*
 * Wraps a server enhancement result, pairing each success flag with container models that are
 * built once in the constructor.
 */
using System.Collections.Generic;
using UniLinq;

namespace Model {
	public class TradeEnhanceResultModel {
		Data.TradeEnhanceResult data;
		private List<TradeShipProductContainerModel> productContainers;

		public TradeEnhanceResultModel(Data.TradeEnhanceResult data) {
			this.data = data;
			// Converted eagerly here so the getter returns the same list instances on every call;
			// a null productContainers would throw here.
			this.productContainers = data.productContainers.Select(d => new TradeShipProductContainerModel(d)).ToList();
		}

		public List<bool> SuccessResults { get { return data.successResults; } }
		public List<TradeShipProductContainerModel> ProductContainers { get { return productContainers; } }

	}
}

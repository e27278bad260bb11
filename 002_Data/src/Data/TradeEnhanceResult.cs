/*
 * Enhancement results: per-attempt success flags and the resulting product containers.
 */
namespace Data
{
	using System.Collections.Generic;

	public class TradeEnhanceResult
	{
		public List<bool> successResults;
		public List<TradeShipProductContainer> productContainers;
	}
}

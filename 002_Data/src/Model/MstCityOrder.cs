/*
 * Models a city order: a sheet from the ordering city, a destination city, and one or more product
 * requests. It checks a ship's containers against those requests. The checks and shortage lists
 * come from MstCityOrderRequest's static helpers. CalcShortageCrystal turns the result of
 * PickUpShortageRequests into a crystal cost.
 */
using Data;
using System.Collections.Generic;
using System.Linq;

namespace Model
{
    /// <summary>
    /// 海上の町の注文データ
    /// </summary>
    public class MstCityOrder : IIdentifiedModel
    {
        private Data.MstCityOrder data;

        public MstCityOrder(Data.MstCityOrder data, List<MstCityOrderSheet> mstOrderSheets, List<MstCity> mstCities)
        {
            this.data = data;
            MstCityOrderSheet = mstOrderSheets.FetchById(data.mstCityOrderSheetId);
            DestinationMstCity = mstCities.FetchById(data.destinationMstCityId);
            // 複数注文できるので、request属性がある
            Requests = data.requests.Select((d) => { return new MstCityOrderRequest(d); }).ToList();
        }

        public int Id { get { return data.id; } }
        // 配達する海上の町
        // 注文書から取得できる町とは違う
        public MstCity DestinationMstCity { get; private set; }
        // 注文書
        public MstCityOrderSheet MstCityOrderSheet { get; private set; }
        // 注文を出した海上の町
        public MstCity ReceivedMstCity {  get { return MstCityOrderSheet.MstCity; } } 
        // 注文リクエスト
        public List<MstCityOrderRequest> Requests { get; private set; }

        public bool IsEnoughOrderProducts(List<TradeShipProductContainerModel> containers)
        {
            return MstCityOrderRequest.IsEnoughOrderProducts(Requests, containers);
        }

        public Dictionary<MstCityOrderRequest, int> PickUpShortageRequests(List<TradeShipProductContainerModel> containers)
        {
            return MstCityOrderRequest.PickUpShortageRequests(Requests, containers);
        }

        /// <summary>
        /// Sums each request's per-unit crystal price times its shortage. Shortages of 2 at 5
        /// crystals and 1 at 10 crystals cost 20, and an empty dictionary costs 0.
        /// </summary>
        public int CalcShortageCrystal(Dictionary<MstCityOrderRequest, int> shortageRequests)
        {
            var shortagePrice = 0;
            foreach (var requestAndShortageAmountPair in shortageRequests)
            {
                shortagePrice += requestAndShortageAmountPair.Key.CalculateShortagePrice(requestAndShortageAmountPair.Value);
            }
            return shortagePrice;
        }
    }
}

/*
 * Describes one requested product and its quantity, and measures it against a ship's containers.
 * The product is wrapped in a TradeProduct built in the constructor, which supplies the master
 * records, category flags, image and crystal price. PickUpShortageAmount counts the shortage for
 * one request. The static helpers apply that count across a request list to decide whether an
 * order is complete or which requests still lack units.
 */
using System.Collections.Generic;
using System.Linq;

namespace Model
{
    /// <summary>
    /// 海上の町の注文内容
    /// </summary>
    public class MstCityOrderRequest
    {
        private Data.MstCityOrderRequest data;
        private TradeProduct tradeProduct;

        public MstCityOrderRequest(Data.MstCityOrderRequest data)
        {
            this.tradeProduct = new TradeProduct(data.category, data.productId, data.productSubId);
            this.data = data;
        }

        public int Amount { get { return data.amount; } }


        public MstItem MstItem { get { return tradeProduct.MstItem; } }
        public MstFacility MstFacility { get { return tradeProduct.MstFacility; } }
        public MstCostume MstCostume { get { return tradeProduct.MstCostume; } }
        public MstCostumeColor MstCostumeColor { get { return tradeProduct.MstCostumeColor; } }
        public int ProductId { get { return tradeProduct.productId; } }
        public int? ProductSubId { get { return tradeProduct.productSubId; } }
        public Model.MstCityProduct.Category Category { get { return tradeProduct.category; } }
        public string ImagePath { get { return tradeProduct.ImagePath; } }

        public bool IsItem { get { return tradeProduct.IsItem; } }
        public bool IsDecoration { get { return tradeProduct.IsDecoration; } }
        public bool IsCostume { get { return tradeProduct.IsCostume; } }

        public bool IsAllIncludedInContainer(List<TradeShipProductContainerModel> containers)
        {
            // A zero or negative shortage means at least Amount matching containers are present.
            return PickUpShortageAmount(containers) <= 0;
        }

        /// <summary>
        /// コンテナに入っている同じ商品の数が要求数に足りているかを調べる
        /// 足りない場合は不足数を返す
        /// 0か負の数の場合は要求数だけ納品できている
        /// </summary>
        public int PickUpShortageAmount(List<TradeShipProductContainerModel> containers)
        {
            // Counts matching containers, not any quantity inside them, so each container counts
            // as one unit. With Amount 3, one match gives 2, and five matches give -2.
            var containInContainerAmount = containers.Where(c => IsSameProduct(this, c)).Count();
            return Amount - containInContainerAmount;
        }

        // 商品のID、カテゴリ、サブIDが同じであるかを調べる
        private static bool IsSameProduct(MstCityOrderRequest req, TradeShipProductContainerModel container)
        {
            // Matching needs equal ID and category. Sub-IDs must be either both absent or both
            // present and equal, so a null sub-ID never matches a set one.
            if (req.ProductId != container.ProductId)
            {
                return false;
            }
            if (req.Category != container.Category)
            {
                return false;
            }
            if (req.ProductSubId.HasValue != container.ProductSubId.HasValue)
            {
                return false;
            }
            if (req.ProductSubId.HasValue && container.ProductSubId.HasValue)
            {
                if (req.ProductSubId.Value != container.ProductSubId.Value)
                {
                    return false;
                }
            }
            return true;
        }

        public static bool IsEnoughOrderProducts(List<MstCityOrderRequest> requests, List<TradeShipProductContainerModel> containers)
        {
            //リクエストすべてが入っていることが条件になる
            var res = requests.TrueForAll((req) => { return req.IsAllIncludedInContainer(containers); });
            return res;
        }

        public static Dictionary<MstCityOrderRequest, int> PickUpShortageRequests(List<MstCityOrderRequest> requests, List<TradeShipProductContainerModel> containers)
        {
            // Only requests still short by one or more are added, keyed by request instance, so a
            // complete order yields an empty dictionary.
            var requestAndShortageAmount = new Dictionary<MstCityOrderRequest, int>();
            requests.ForEach((req) =>
                {
                    var shortageAmount = req.PickUpShortageAmount(containers);
                    if (shortageAmount > 0)
                    {
                        requestAndShortageAmount.Add(req, shortageAmount);
                    }
                });
            return requestAndShortageAmount;
        }

        public int CalculateShortagePrice(int shortageAmount)
        {
            // Crystal is the per-unit price from TradeProduct, so 3 missing units at 4 crystals
            // cost 12.
            return tradeProduct.Crystal * shortageAmount;
        }
    }
}

/*
 * Wraps one sellable product row that points either to an item or to a costume, chosen by its
 * productType string. ProductId is read as an item ID or a costume ID depending on that type. The
 * instance helpers resolve the linked master record. The static helpers search the shared product
 * list in Game.Mst, and all of them require that list to be loaded.
 */
using System.Collections.Generic;


namespace Model
{
    public class MstProduct : IIdentifiedModel
    {
        Data.MstProduct data;



        public MstProduct(Data.MstProduct data)
        {
            this.data = data;
        }

        /// <summary>
        /// Product row's own identifier, used by FindById; it is distinct from ProductId.
        /// </summary>
        public int Id {
            get {
                return data.id;
            }
        }

        /// <summary>
        /// ID in either the item or the costume master; IsItem or IsCostume says which.
        /// </summary>
        public int ProductId {
            get {
                return data.productId;
            }
        }

        /// <summary>
        /// 売値から引く下限の金額
        /// </summary>
        public int KioskMinMoney {
            get {
                return data.kioskMinMoney;
            }
        }

        /// <summary>
        /// 売値から足す上限の金額
        /// </summary>
        public int KioskMaxMoney {
            get {
                return data.kioskMaxMoney;
            }
        }

        /// <summary>
        /// デフォルトの値段
        /// </summary>
        public int KioskDefaultMoney {
            get {
                return data.kioskDefaultMoney;
            }
        }

        /// <summary>
        /// Stored cart price, returned without any kiosk min or max adjustment.
        /// </summary>
        public int ShoppingCartMoney {
            get {
                return data.shoppingCartMoney;
            }
        }

        /// <summary>
        /// ふきだしのみの場合のランクポイント
        /// </summary>
        public int BalloonRankPoint {
            get {
                return data.balloonRankPoint;
            }
        }

        /// <summary>
        /// ふきだしのみの場合のポイント
        /// </summary>
        public int BalloonPoint {
            get {
                return data.balloonPoint;
            }
        }

        /// <summary>
        /// ふきだしのみの場合の経験値
        /// </summary>
        public int BalloonExpPoint {
            get {
                return data.balloonExpPoint;
            }
        }

        /// <summary>
        /// ふきだしのみの場合のお金
        /// </summary>
        public int BalloonMoney {
            get {
                return data.balloonMoney;
            }
        }

        /// <summary>
        /// ふきだしのみの場合の必要レベル
        /// </summary>
        public int BalloonRequiredLevel {
            get {
                return data.balloonRequiredLevel;
            }
        }

        /// <summary>
        /// 買い物カートに並ぶかどうか
        /// </summary>
        public bool ShoppingCartFlg {
            get {
                return data.shoppingCartFlg;
            }
        }

        /// <summary>
        /// 売り場での売り方
        /// </summary>
        public KioskSellStyle KioskSellStyle {
            get {
                return data.kioskSellStyle;
            }
        }

        /// <summary>
        /// 製品が「アイテム」であるかどうか
        /// </summary>
        public bool IsItem {
            // Exact, case-sensitive comparison; any other productType value makes both IsItem and
            // IsCostume false.
            get { return data.productType == "Mst::Item"; }
        }

        /// <summary>
        /// 製品が「衣装」であるかどうか
        /// </summary>
        public bool IsCostume {
            get { return data.productType == "Mst::Costume"; }
        }

        /// <summary>
        /// 買い物カートに並ぶかどうか
        /// </summary>
        public bool IsAvailableForShopping {
            // Alias of ShoppingCartFlg; both return the same stored flag.
            get { return ShoppingCartFlg; }
        }

        /// <summary>
        /// アイテムは使われると消えてしまうか
        /// </summary>
        public bool IsDisposable {
            // True only for the Disposable sell style; every other KioskSellStyle value gives
            // false.
            get { return KioskSellStyle == KioskSellStyle.Disposable; }
        }

        /// <summary>
        /// 関連付けられているアイテム。
        /// 製品がアイテムでなければnull
        /// </summary>
        public MstItem MstItem {
            // The type check comes first, so a costume's ProductId is never looked up in the item
            // master.
            get { return this.IsItem ? Game.Mst.Items.FetchById(ProductId) : null; }
        }

        /// <summary>
        /// 関連付けられている衣装。
        /// 製品が衣装でなければnull
        /// </summary>
        public MstCostume MstCostume {
            // Null for non-costume products; otherwise the costume is fetched on each read, with
            // no caching.
            get { return this.IsCostume ? Game.Mst.Costumes.FetchById(ProductId) : null; }
        }

        public static MstProduct FindByMstItem(MstItem mstItem)
        {
            // Requires IsItem because an item and a costume can share the same ProductId value;
            // without it, a costume product could match an item.
            return Game.Mst.Products.Find(p => p.ProductId == mstItem.Id && p.IsItem);
        }

        public static MstProduct FindByMstCostume(MstCostume mstCostume)
        {
            return Game.Mst.Products.Find(p => p.ProductId == mstCostume.Id && p.IsCostume);
        }

        public static MstProduct FindById(int id)
        {
            // Searches by the product row Id, not by ProductId.
            return Game.Mst.Products.FindById(id);
        }

        public static List<MstProduct> Items {
            get {
                // Builds a new filtered list on each read; products that are neither items nor
                // costumes appear in neither Items nor Costumes.
                return Game.Mst.Products.FindAll(p => p.IsItem);
            }
        }

        public static List<MstProduct> Costumes {
            get {
                return Game.Mst.Products.FindAll(p => p.IsCostume);
            }
        }
    }
}

/*
 * Wraps a raw in-app purchase product record with its store identifiers, price, asset path and
 * sale category, and finds products in the global list by their product id string.
 */
using UnityEngine;
using UniLinq;

namespace Model
{
	public class MstInAppProduct
	{
		public enum Category
		{
			Normal = 0,
			FirstIncreaseSale = 1,
			TimeSale = 2,
		}
		Data.MstInAppProduct data;
		
		public MstInAppProduct(Data.MstInAppProduct data)
		{
			this.data = data;
		}
		
		public string ProductId { get { return this.data.productId; } }
		public int Amount { get { return this.data.amount; } }
		public int BonusAmount { get { return this.data.bonusAmount; } }
		public int Price { get { return this.data.price; } }
		public string AssetPath { get { return this.data.assetPath; } }
		/// <summary>
		/// Read from the androidAdjustCode field of the record.
		/// </summary>
		public string AdjustCode { get { return this.data.androidAdjustCode; } }
		public string FoxSku { get { return this.data.foxSku;	} }
		public Category Cateogry { get { return this.data.category; } }
		/// <summary>
		/// Total granted amount including the bonus; Amount 100 with BonusAmount 20 gives 120.
		/// </summary>
		public int SumAmount { get { return Amount + BonusAmount; } }
		
		public static MstInAppProduct FindByProductID(string productId)
		{
			return Game.Mst.InAppProducts.Find(p => p.ProductId == productId);
		}

		public bool IsNormalProduct
		{
			get {
				return this.data.category == Category.Normal;
			}
		}

	}
}

/*
 * Read-only wrapper over a shop configuration master row, exposing a required and a display level,
 * an allowed purchase amount, and optional money and crystal prices.
 */
using System;
using Data;
namespace Model
{
    public class MstShopConfig
    {
        private Data.MstShopConfig data;

        /// <summary>
        /// Equals int.MaxValue, the largest value AllowedAmount can hold.
        /// </summary>
        public const int MAX_ALLOWED_AMOUNT = System.Int32.MaxValue;
        public MstShopConfig(Data.MstShopConfig data)
        {
            this.data = data;
        }

        public int RequiredLevel{
        	get
        	{
        		return data.requiredLevel;	
        	}
        }

        public int DisplayLevel
        {
            get
            {
                return data.displayLevel;
            }
        }

        public int AllowedAmount{
        	get
        	{
        		return data.allowedAmount;	
        	}
        }


		/// <summary>
		/// Nullable and passed through unchanged, so callers must handle a row without a money
		/// value.
		/// </summary>
		public int? Money{
        	get
        	{
        		return data.money;	
        	}
        }


        public int? Crystal
        {
            get
            {
                return data.crystal;
            }
        }
    }


}

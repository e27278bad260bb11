namespace Model
{
    /// <summary>
    /// 依頼用必要アイテムMstモデル
    /// </summary>
    public class MstOrderItem
    {
        /// <summary>
        /// Wraps one line of an order: an item and how many of it are needed.
        /// </summary>
        Data.MstOrderItem data;



        public MstOrderItem(Data.MstOrderItem data)
        {
            this.data = data;
        }

        public int id {
            get {
                return data.id;
            }
        }

        /// <summary>
        /// Gets the mst order identifier.
        /// </summary>
        /// <value>The mst order identifier.</value>
        public int MstOrderId {
            get {
                // Points back to the order this line belongs to.
                return data.mstOrderId;
            }
        }

        /// <summary>
        /// Gets the mst item identifier.
        /// </summary>
        /// <value>The mst item identifier.</value>
        public int MstItemId {
            get {
                return data.mstItemId;
            }
        }

        /// <summary>
        /// Gets the amount.
        /// </summary>
        /// <value>The amount.</value>
        public int Amount {
            get {
                return data.amount;
            }
        }
    }
}

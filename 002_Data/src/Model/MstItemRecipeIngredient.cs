/*
 * Wraps one ingredient row of an item recipe, exposing the consumed item's ID and the quantity
 * used, both read straight from the underlying record.
 */
namespace Model
{
    public class MstItemRecipeIngredient
    {

        /// <summary>
        /// Source record; set only by the constructor and read by the getters.
        /// </summary>
        Data.MstItemRecipeIngredient data;

        public MstItemRecipeIngredient(Data.MstItemRecipeIngredient data)
        {
            this.data = data;
        }

        /// <summary>
        /// 使用アイテムID
        /// </summary>
        public int MstItemId
        {
            get
            {
                return data.mstItemId;
            }
        }

        /// <summary>
        /// 使用数
        /// </summary>
        public int Amount
        {
            get
            {
                return data.amount;
            }
        }
    }
}

/*
 * Wraps one untapped land master row: its adjoining land Ids, grid cells, start cell, whether it
 * is open initially, its prefab, and a coefficient that scales ingredient costs.
 */
using Data;

namespace Model
{
    public class MstUntappedLand : IIdentifiedModel
    {
        Data.MstUntappedLand data;

        public MstUntappedLand(Data.MstUntappedLand data)
        {
            this.data = data;
        }

        public int Id
        {
            get { return data.id; }
        }

        public int[] AdjoinIds
        {
            // Returns the row's own array, so writing into the result changes the master data; UVs
            // behaves the same way.
            get { return data.adjoinId; }
        }

        public GridUV[] UVs
        {
            get { return data.uv; }
        }

        public GridUV StartUv
        {
            get { return data.startUv; }
        }

        public bool Initial
        {
            get { return data.initial; }
        }

        public string PrefabName
        {
            get { return data.prefab; }
        }

        public int ItemAmountCoef
        {
            get { return data.itemAmountCoef; }
        }

        public int ExpansionIngredientAmount(int ingredientAmount)
        {
            // Scales linearly: 5 ingredients with a coefficient of 3 give 15.
            return ingredientAmount * ItemAmountCoef;
        }
    }
}

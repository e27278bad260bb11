/*
 * Land cell holding adjoining ids, grid UV cells, a start UV, a prefab name and a coefficient.
 */
namespace Data
{
    public struct MstUntappedLand
    {
        public int id;
        public int[] adjoinId;
        public GridUV[] uv;
        public GridUV startUv;
        public bool initial;
        public string prefab;
        public int itemAmountCoef;
    }
}

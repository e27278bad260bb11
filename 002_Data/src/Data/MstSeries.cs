/*
 * Struct holding a series id and its name.
 */
namespace Data
{
    public struct MstSeries
    {
        public int id;
        public string name;
    }
}

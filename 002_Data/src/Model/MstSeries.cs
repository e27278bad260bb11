/*
 * Read-only wrapper over a series record that exposes its ID and name.
 */
namespace Model
{
    /// <summary>
    /// 販売物を紐づけするシリーズ情報
    /// </summary>
    public class MstSeries
    {
        readonly Data.MstSeries data;

        public MstSeries(Data.MstSeries data)
        {
            this.data = data;
        }

        /// <summary>ID</summary>
        public int Id {
            get { return data.id; }
        }

        /// <summary>
        /// シリーズ名
        /// </summary>
        public string Name {
            get { return data.name; }
        }
    }
}

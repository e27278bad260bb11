/*
 * Read-only wrapper over a layout-setting record that exposes its crystal cost.
 */
namespace Model
{
    public class MstLayoutSetting
    {
        Data.MstLayoutSetting data;

        public MstLayoutSetting(Data.MstLayoutSetting data)
        {
            this.data = data;
        }

        /// <summary>
        /// 必要クリスタル量
        /// </summary>
        public int CrystalAmount
        {
            get
            {
                return data.crystal;
            }
        }
    }
}

/*
 * Layout setting row that carries only a crystal amount.
 */
namespace Data
{
    public struct MstLayoutSetting
    {
        public int crystal;
    }
}

/*
 * Item storage locations with explicit integer values from 0 to 5.
 */
namespace Model
{
    public enum ItemStoreType
    {
        InBarn = 0,
        InSilo = 1,
        InCostumeCabin = 2,
        Hidden = 3,
        InEvtCostumeCabin = 4,
        InApparelWorkshop = 5,
    }
}

/*
 * Reward kinds for login bonuses, numbered explicitly from 0 to 4.
 */
namespace Model
{
    public enum LoginBonusRewardCategory
    {
        Money = 0,
        Crystal = 1,
        Item = 2,
        Facility = 3,
        Costume = 4,
    }
}

/// <summary>
/// Tells the normal login bonus apart from the special one.
/// </summary>
public enum LoginBonusType
{
    NormalLoginBonus,     // 通常のログインボーナス
    SpecialLoginBonus     // スペシャルログインボーナス
}

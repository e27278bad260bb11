/// <summary>
/// Lists the cut-in kinds, with Invalid set to -1; AdoptedChild is pinned to 10, so no member has
/// the value 8 or 9.
/// </summary>
public enum CutinType
{
    Invalid = -1,
    Marry,
    Marriage,
    Retire,
    Inheritance,
    RankUp,
    LevelUp,
    ProposeSuccess,
    ProposeFail,
    AdoptedChild = 10,
    AssignOB,
    GetMvp,
    UniversityPass,
    UniversityFail,
    ActivateOceanRoute,
    LevelUpCityFriendship,
    ExchangePerform,
    CityOrderSuccess,
    CityOrderFailure,
}
